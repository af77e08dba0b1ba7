/// <summary>
/// One chat message: its sender, text and kind.
/// </summary>
public class CommonChatData
{
    public int uid;
    public string name;
    public string content;
    public ChatType chatType;
}
