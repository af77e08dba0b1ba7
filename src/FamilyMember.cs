using System;
using SimpleJson;

/// <summary>
/// One member of a clan.
/// </summary>
public class FamilyMember
{
    public long uid;
    public FamilyRole role;

    public static FamilyMember Load(JsonObject data)
    {
        FamilyMember member = new FamilyMember();
        member.uid = Convert.ToInt64(data["uid"]);
        member.role = (FamilyRole)Convert.ToInt32(data["role"]);
        return member;
    }

    public bool HasPermission(FamilyPermission permission)
    {
        switch (permission)
        {
            case FamilyPermission.joinFamilyArena:
                // The arena line-up is chosen by the leader and the vice leaders.
                return role == FamilyRole.Owner || role == FamilyRole.ViceOwner;
            case FamilyPermission.kickMember:
                // The leader and the vice leaders may expel members; only the leader changes ranks.
                return role == FamilyRole.Owner || role == FamilyRole.ViceOwner;
            case FamilyPermission.appoint:
                return role == FamilyRole.Owner;
        }
        return false;
    }
}
