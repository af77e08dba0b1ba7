/// <summary>
/// What a ResourceItem's number shows: the held count, the production rate, or a text set by its owner.
/// </summary>
public enum ResourceNumberType
{
    SyncCount,
    SyncProduceRate,
    Custom,
}
