/// <summary>
/// A page whose sprites come from an atlas bundle loaded while the page is in use.
/// </summary>
public interface IDynamicUIRes
{
}
