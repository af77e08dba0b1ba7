/// <summary>
/// A clan's profile, from the GetRankingFamilyInfo reply.
/// </summary>
public class FamilyInfo
{
    public int familyId, familyIconId, familyIconOutlineId;
    public string familyIconString, familyName, familyDeclaration, familyOwner;
    public int familyLevel, familyMemberCount, familyMemberMaxCount, cityCount;
    public int buildingRank, buildingValue;
    public int herosRank, herosValue;
    public int fightingRank, fightingValue;

    /// <summary>
    /// Clears every number to 0 and every string to empty rather than null, so a reused instance
    /// shows no stale clan and its text fields can be read without a null check.
    /// </summary>
    public void Reset()
    {
        familyId = familyIconId = familyIconOutlineId = 0;
        familyIconString = familyName = familyDeclaration = familyOwner = string.Empty;
        familyLevel = familyMemberCount = familyMemberMaxCount = cityCount = 0;
        buildingRank = buildingValue = herosRank = herosValue = fightingRank = fightingValue = 0;
    }
}
