using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The pages' initialisation, prepared at start-up and run one step a frame once the player's
/// data has arrived; the loading page shows its progress. It runs once: a later login updates the
/// state the pages are bound to.
/// </summary>
public class InitHelper
{
    public static int CurrentProgress = 0;
    public static int TotalProgress = 0;

    private static List<Action> steps = new List<Action>();

    public static void Prepare(List<Action> initSteps)
    {
        steps = initSteps;
        CurrentProgress = 0;
        TotalProgress = steps.Count;
    }

    public static IEnumerator RunInit(Action onFinish)
    {
        GameManager.Phase = GamePhase.InitUI;
        foreach (Action step in steps)
        {
            step();
            CurrentProgress++;
            yield return null;
        }
        steps = new List<Action>();
        onFinish();
    }
}
