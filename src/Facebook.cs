using SLGSanGuo.DataClass;

/// <summary>
/// The Facebook share state: the share task the current share counts for.
/// </summary>
public class Facebook
{
    public static FBTaskData SharingTaskData;
}
