using System;

/// <summary>
/// One amount an AdjustNumberControl moves: read live through the getters; a null limit is none.
/// </summary>
public class AdjustUnit
{
    public object unitObject;
    public Func<object, int> getCurrentAmount;
    public Func<object, int> getLowerLimit;
    public Func<object, int> getUpperLimit;
    public int rate = 1;
}
