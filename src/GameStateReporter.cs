using System;
using System.Collections;
using UnityEngine;
using SimpleJson;
using GOLib.Tool;

/// <summary>
/// Reports each start-up phase to the log server, once the log server has said reporting is on.
/// </summary>
public class GameStateReporter
{
    private static string reportAddress;
    private static bool reportEnabled;

    public static void InitReporter()
    {
        reportAddress = null;
        reportEnabled = false;
    }

    /// <summary>
    /// Asks the log server (an address pattern "http://host/{0}") whether phases are to be reported.
    /// </summary>
    public static void RequestToggleState(string urlPattern)
    {
        reportAddress = urlPattern;
        CoroutineTool.DoCoroutine(RequestToggle(), null);
    }

    private static IEnumerator RequestToggle()
    {
        WWW www = new WWW(string.Format(reportAddress, "toggle"));
        yield return www;
        if (www.error != null)
        {
            yield break;
        }
        JsonObject data = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(www.text);
        reportEnabled = Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK && data.ContainsKey("enable") && Convert.ToBoolean(data["enable"]);
    }

    public static void ReportGameState(GamePhase phase)
    {
        if (reportEnabled)
        {
            new WWW(string.Format(reportAddress, "report?phase=" + (int)phase));
        }
    }
}
