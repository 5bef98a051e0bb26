/// <summary>
/// Exposes the fields of one Mail_Get.nest_data record through read-only properties, and adds a
/// combined type-and-id key and a new flag taken from isOld. Level and SenderLevel read the same
/// field, and so do Type and MailType.
/// </summary>
public class MailInfo
{
    private Mail_Get.nest_data mMailHeader;

    public MailInfo(Mail_Get.nest_data data)
    {
        mMailHeader = data;
    }

    public int Level
    {
        get { return mMailHeader.level; }

    }
    public string Type_ID
    {
        // Joins the type and the id with an underscore, so mailType 2 and id 15 give "2_15" and
        // mails with equal ids but different types get different keys.
        get { return string.Format("{0}_{1}", mMailHeader.mailType, mMailHeader.id); }
    }
    public int SenderId
    {
        get { return mMailHeader.sender; }
    }

    public int Type
    {
        get { return mMailHeader.mailType; }
    }

    public int ID
    {
        get { return mMailHeader.id; }
    }
    public int SenderIcon
    {
        get { return mMailHeader.ico; }
    }

    public string SenderName
    {
        get { return mMailHeader.name; }
    }
    public int SenderLevel
    {
        get
        {
            return mMailHeader.level;
        }
    }
    public int MailType
    {
        get { return mMailHeader.mailType; }
    }

    public int SendTime
    {
        get { return mMailHeader.sendTime; }
    }

    public string Title
    {
        get { return mMailHeader.title; }
    }

    public string Content
    {
        get { return mMailHeader.content; }
    }

    public Mail_Get.nest_data.nest_ext Attachment
    {
        get { return mMailHeader.ext; }
    }

    public bool IsNew
    {
        // Only an isOld of exactly 0 counts as new; any other value reads as old.
        get { if (mMailHeader.isOld == 0) return true; else return false; }
    }
}
