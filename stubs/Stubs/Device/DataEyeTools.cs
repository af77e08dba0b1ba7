// Stand-in for the analytics SDK bridge (not here off the device): events are logged and kept.
using System.Collections.Generic;
using UnityEngine;

public class DataEyeTools
{
    public static List<string> Events = new List<string>();

    public static void ReportSystemErrorEvent(string eventId, string label, string detail)
    {
        lock (Events) Events.Add(eventId + ":" + label);
        Debug.LogWarning("DataEye " + eventId + " " + label + " " + detail);
    }
}
