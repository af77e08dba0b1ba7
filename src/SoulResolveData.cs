namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// Soul essence gained per shard of a hero of that quality.
    /// </summary>
    public class SoulResolveData
    {
        public int Quality;
        public int ResolveNum;
    }
}
