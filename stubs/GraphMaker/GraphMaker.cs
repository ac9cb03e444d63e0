// Stand-in for the Graph Maker charting asset (WMG_*): nothing is drawn here. The graph and its
// series are plain state: the series keeps its points and the y axis its bounds.
using System.Collections.Generic;
using UnityEngine;

public class WMG_List<T> : List<T>
{
}

[System.Serializable]
public class WMG_Axis
{
    public float AxisMinValue;
    public float AxisMaxValue;
}

public class WMG_Series : MonoBehaviour
{
    public WMG_List<Vector2> pointValues = new WMG_List<Vector2>();
}

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis yAxis = new WMG_Axis();

    /// <summary>Seconds the graph animates a change; nothing animates here.</summary>
    public float autoAnimationsDuration;

    public void Init()
    {
    }

    public void GraphChanged()
    {
    }

    public void SeriesChanged(bool updateData, bool updateAll)
    {
    }
}
