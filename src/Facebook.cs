using System.Collections.Generic;
using SLGSanGuo.DataClass;

/// <summary>
/// The Facebook share tasks' state, shared by the Facebook page and the pages that share.
/// </summary>
public static class Facebook
{
    /// <summary>
    /// The task being shared or claimed.
    /// </summary>
    public static FBTaskData SharingTaskData;

    /// <summary>
    /// Task id to state: 0 not shared, 1 shared and claimable, 2 claimed.
    /// </summary>
    public static Dictionary<int, int> ShareTaskStateDict = new Dictionary<int, int>();

    /// <summary>
    /// Condition id to the player's progress in it.
    /// </summary>
    public static Dictionary<int, int> ShareTaskProgressDict = new Dictionary<int, int>();
}
