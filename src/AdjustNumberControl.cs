using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A +/- control: each step moves rate of every input unit into rate of every output unit (minus
/// moves back), unless a unit would pass one of its limits, which raises Event_Alert instead.
/// </summary>
public class AdjustNumberControl : MonoBehaviour
{
    public List<AdjustUnit> inputList = new List<AdjustUnit>();
    public List<AdjustUnit> outputList = new List<AdjustUnit>();
    public Action<AlertMsg, object> Event_Alert;
    public Action<int> Event_Transformed;

    public void PlusButtonOnClick()
    {
        Step(1);
    }

    public void MinusButtonOnClick()
    {
        Step(-1);
    }

    private void Step(int count)
    {
        foreach (AdjustUnit unit in inputList)
        {
            if (!Allows(unit, -count * unit.rate))
            {
                Event_Alert(AlertMsg.InputReachLowerLimitAndDoNothing, unit.unitObject);
                return;
            }
        }
        foreach (AdjustUnit unit in outputList)
        {
            if (!Allows(unit, count * unit.rate))
            {
                Event_Alert(AlertMsg.OutputReachUpperLimitAndDoNothing, unit.unitObject);
                return;
            }
        }
        Event_Transformed(count);
    }

    private static bool Allows(AdjustUnit unit, int change)
    {
        int amount = unit.getCurrentAmount(unit.unitObject) + change;
        return (unit.getLowerLimit == null || amount >= unit.getLowerLimit(unit.unitObject))
            && (unit.getUpperLimit == null || amount <= unit.getUpperLimit(unit.unitObject));
    }
}
