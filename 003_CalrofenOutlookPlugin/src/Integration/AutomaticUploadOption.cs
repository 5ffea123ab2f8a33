namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// What happens to attachments when a mail is sent. Stored as its number under
    /// "IsAutoUploadEnabled", whose older values 0 and 1 meant off and on; a missing value means Ask.
    /// </summary>
    public enum AutomaticUploadOption
    {
        Disabled = 0,
        Enabled = 1,
        Ask = 2
    }
}
