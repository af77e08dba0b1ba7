using System.Collections.Generic;

/// <summary>
/// One row of a hero preset: the heroes saved for one soldier or building (storageId).
/// </summary>
public class HeroGroup
{
    public int storageId;
    public List<HeroId> heroIdList = new List<HeroId>();
    public HeroStorageType heroStorageType;
}
