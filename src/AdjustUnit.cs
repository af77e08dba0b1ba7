using System;

/// <summary>
/// One side of an AdjustNumberControl: its amount and limits (a null limit is none) read when a
/// button is pressed, and how many of it one step moves.
/// </summary>
public class AdjustUnit
{
    public object unitObject;
    public Func<object, int> getCurrentAmount;
    public Func<object, int> getLowerLimit;
    public Func<object, int> getUpperLimit;
    public int rate = 1;
}
