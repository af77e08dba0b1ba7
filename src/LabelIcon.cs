/// <summary>
/// The badge of a recharge package.
/// </summary>
public enum LabelIcon
{
    None,
    Double,
    LimitTime,
    FirstPay,
}
