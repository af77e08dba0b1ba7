using SimpleJson;

/// <summary>
/// One mail: a system mail (type 1), maybe with an attachment, or a battle report (type 2).
/// </summary>
public class MailData
{
    public int Id;
    public string title;
    public string content;
    public string from;
    public int type;
    public long begin;
    public bool read;
    public bool hasAttachment;
    public JsonObject mailRewards;
    public int pkLogId;
}
