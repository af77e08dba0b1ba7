using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A +/- control: one step of + takes rate of every input and gives rate of every output, a step of
/// - does the opposite. The owner moves the amounts in Event_Transformed; a step that would take a
/// unit past a limit does nothing and raises Event_Alert with that unit's object.
/// </summary>
public class AdjustNumberControl : MonoBehaviour
{
    public List<AdjustUnit> inputList = new List<AdjustUnit>();
    public List<AdjustUnit> outputList = new List<AdjustUnit>();
    public Action<AlertMsg, object> Event_Alert;
    public Action<int> Event_Transformed;

    private bool stopped;

    public void PlusButtonOnClick()
    {
        Adjust(1);
    }

    public void MinusButtonOnClick()
    {
        Adjust(-1);
    }

    /// <summary>
    /// The buttons no longer respond (a tutorial step is done).
    /// </summary>
    public void StopButtonResponse()
    {
        stopped = true;
    }

    private void Adjust(int steps)
    {
        if (stopped)
        {
            return;
        }
        foreach (AdjustUnit unit in inputList)
        {
            if (!InLimits(unit, -steps))
            {
                Alert(steps > 0 ? AlertMsg.InputReachLowerLimitAndDoNothing : AlertMsg.PRESS_AT_MAX_OR_MIN, unit.unitObject);
                return;
            }
        }
        foreach (AdjustUnit unit in outputList)
        {
            if (!InLimits(unit, steps))
            {
                Alert(steps > 0 ? AlertMsg.OutputReachUpperLimitAndDoNothing : AlertMsg.PRESS_AT_MAX_OR_MIN, unit.unitObject);
                return;
            }
        }
        if (Event_Transformed != null)
        {
            Event_Transformed(steps);
        }
    }

    private static bool InLimits(AdjustUnit unit, int steps)
    {
        int amount = unit.getCurrentAmount(unit.unitObject) + unit.rate * steps;
        return (unit.getLowerLimit == null || amount >= unit.getLowerLimit(unit.unitObject))
            && (unit.getUpperLimit == null || amount <= unit.getUpperLimit(unit.unitObject));
    }

    private void Alert(AlertMsg msg, object unitObject)
    {
        if (Event_Alert != null)
        {
            Event_Alert(msg, unitObject);
        }
    }
}
