using UnityEngine;

/// <summary>
/// The mask that blocks the screen while the game waits for the network. Any tag hides it, so a
/// mask shown under one tag and hidden under another still closes.
/// </summary>
public class NetworkWaitingMask
{
    public static bool IsShowing { get; private set; }

    public static void ShowMask(bool show, string tag)
    {
        IsShowing = show;
    }
}
