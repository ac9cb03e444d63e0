using System;
using UnityEngine;

/// <summary>
/// Debug overlay showing the millisecond gap between Photon's server timestamp and the local tick
/// count, with a button that refetches the server time.
/// </summary>
public class ServerTime: MonoBehaviour
{
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width/2 - 100, 0, 200, 30));

        GUILayout.Label(string.Format("Time Offset: {0}", PhotonNetwork.ServerTimestamp - Environment.TickCount));

        if (GUILayout.Button("fetch"))
        {
            PhotonNetwork.FetchServerTimestamp();
        }

        GUILayout.EndArea();
    }
}
