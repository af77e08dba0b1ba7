using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A +/- control: each press moves rate of every input unit into rate of every output unit (+), or
/// back (-), when every unit stays within its limits, then raises Event_Transformed with the steps
/// (1 or -1). A + refused by a unit raises Event_Alert with the reason and that unit's object.
/// </summary>
public class AdjustNumberControl : MonoBehaviour
{
    public List<AdjustUnit> inputList = new List<AdjustUnit>();
    public List<AdjustUnit> outputList = new List<AdjustUnit>();
    public Action<AlertMsg, object> Event_Alert;
    public Action<int> Event_Transformed;

    public void AddOnClick()
    {
        Press(1);
    }

    public void SubtractOnClick()
    {
        Press(-1);
    }

    private void Press(int step)
    {
        foreach (AdjustUnit unit in inputList)
        {
            if (!WithinLimits(unit, -step))
            {
                Alert(step, AlertMsg.InputReachLowerLimitAndDoNothing, unit);
                return;
            }
        }
        foreach (AdjustUnit unit in outputList)
        {
            if (!WithinLimits(unit, step))
            {
                Alert(step, AlertMsg.OutputReachUpperLimitAndDoNothing, unit);
                return;
            }
        }
        if (Event_Transformed != null)
        {
            Event_Transformed(step);
        }
    }

    private static bool WithinLimits(AdjustUnit unit, int step)
    {
        int amount = unit.getCurrentAmount(unit.unitObject) + step * unit.rate;
        return (unit.getLowerLimit == null || amount >= unit.getLowerLimit(unit.unitObject))
            && (unit.getUpperLimit == null || amount <= unit.getUpperLimit(unit.unitObject));
    }

    private void Alert(int step, AlertMsg msg, AdjustUnit unit)
    {
        // Only a + has a message: a - that reaches a limit just does nothing.
        if (step > 0 && Event_Alert != null)
        {
            Event_Alert(msg, unit.unitObject);
        }
    }
}
