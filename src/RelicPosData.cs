namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// What a relic tile type looks like: a hero image for the enemies, else a sprite.
    /// </summary>
    public class RelicPosData
    {
        public int ID;
        public int Type;
        public string Image;
    }
}
