using System;
using SimpleJson;

/// <summary>
/// One member of a clan.
/// </summary>
public class FamilyMember
{
    public long Uid;
    public string Name;
    public FamilyRole Role;

    public static FamilyMember Load(JsonObject data)
    {
        FamilyMember member = new FamilyMember();
        member.Uid = Convert.ToInt64(data["uid"]);
        member.Name = Convert.ToString(data["nick"]);
        member.Role = (FamilyRole)Convert.ToInt32(data["role"]);
        return member;
    }

    public bool HasPermission(FamilyPermission permission)
    {
        switch (permission)
        {
            case FamilyPermission.joinFamilyArena:
                // The arena line-up is chosen by the leader and the vice leaders.
                return Role == FamilyRole.Leader || Role == FamilyRole.ViceLeader;
            case FamilyPermission.kickMember:
                // The leader and the vice leaders may expel members; only the leader changes ranks.
                return Role == FamilyRole.Leader || Role == FamilyRole.ViceLeader;
            case FamilyPermission.appoint:
                return Role == FamilyRole.Leader;
        }
        return false;
    }

    public long uid
    {
        get { return Uid; }
    }

    public FamilyRole role
    {
        get { return Role; }
    }
}
