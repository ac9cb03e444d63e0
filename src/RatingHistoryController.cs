/*
 * Plots the profile's rating history as a point series indexed 0, 1, 2 and so on, with the y axis
 * widened outward to multiples of _graphDivision. AddPoint appends one rating after the last index
 * and waits for the graph's auto-animation duration.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class RatingHistoryController : MonoBehaviour {
    
    [SerializeField]
    private WMG_Series _series;
    [SerializeField]
    private WMG_Axis_Graph _axis;
    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private float _graphDivision = 150;

    public void OnEnterMenu()
    {
        _axis.Init();
        _series.pointValues = new WMG_List<Vector2>();
        var ratingHistory = UserDataManager.Instance.UserProfile.ratingHistory;

        // With no history both bounds stay 0.
        int min = (ratingHistory != null && ratingHistory.Count > 0) ? int.MaxValue : 0;
        int max = 0;
        if(ratingHistory != null)
        {
            for(int i = 0 ; i < ratingHistory.Count ; ++i)
            {
                int rating = ratingHistory[i];
                _series.pointValues.Add(new Vector2(i, rating));
                if (rating < min)
                    min = rating;
                if (rating > max)
                    max = rating;
            }
        }

        // Example: min 1230, max 1410, division 150 gives 8.2 floored to 8 for an axis minimum of
        // 1200, and 9.4 ceiled to 10 for an axis maximum of 1500.
        _axis.yAxis.AxisMinValue = Mathf.FloorToInt(min / _graphDivision) * _graphDivision;
        _axis.yAxis.AxisMaxValue = Mathf.CeilToInt(max / _graphDivision) * _graphDivision;
        _axis.GraphChanged();
        _axis.SeriesChanged(true, true);
    }

    public IEnumerator AddPoint(float rating)
    {
        // The new point's x is the current count, so it follows straight after the last index.
        _series.pointValues.Add(new Vector2(_series.pointValues.Count, rating));
        _axis.SeriesChanged(true, false);

        yield return new WaitForSeconds(_axis.autoAnimationsDuration);
    }
}
