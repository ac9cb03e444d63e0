// Stand-in for the Everyplay gameplay-recording SDK: there is no recorder here. It reports that
// recording is not supported and that nothing is being recorded; the other calls are logged.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public static bool IsSupported()
    {
        return false;
    }

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool IsRecording()
    {
        return false;
    }

    public static void SetTargetFPS(int fps)
    {
        Log("SetTargetFPS " + fps);
    }

    public static void SetLowMemoryDevice(bool lowMemoryDevice)
    {
        Log("SetLowMemoryDevice " + lowMemoryDevice);
    }

    public static void ShowSharingModal()
    {
        Log("ShowSharingModal");
    }

    public static void StartRecording()
    {
        Log("StartRecording");
    }

    public static void SetMetadata(Dictionary<string, object> metadata)
    {
        Log("SetMetadata " + metadata.Count + " values");
    }

    public static void StopRecording()
    {
        Log("StopRecording");
    }

    static void Log(string call)
    {
        Debug.Log("Everyplay stand-in: " + call + " (recording is not supported)");
    }
}
