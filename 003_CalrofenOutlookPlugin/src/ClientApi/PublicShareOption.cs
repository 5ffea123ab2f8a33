namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// What a public link lets its visitors do; PublicShareOptionEx maps it to the server's text.
    /// Stored in the configuration as its number under "PublicShareOption".
    /// </summary>
    public enum PublicShareOption
    {
        ViewOnly,
        Download,
        ViewDownload,
        EditDownloadUpload
    }

    /// <summary>
    /// Which file a public link downloads: none, the original, or a PDF rendition.
    /// </summary>
    public enum PublicLinkDownloadMode
    {
        None,
        Original,
        PortableDocumentFormat
    }

    /// <summary>
    /// How an upload treats a file of the same name in the folder. None (no choice yet) and Ask
    /// send no makeUnique, so the server answers a name clash with the error "fileUploadConflict";
    /// the upload then turns to Ask, the user is asked, and the file is sent again with Rename
    /// (keep both) or Overwrite (replace the existing file).
    /// </summary>
    public enum UploadConflictOption
    {
        None,
        Ask,
        Rename,
        Overwrite
    }
}
