namespace Calrofen.AutoUpdate.UpdateHelper
{
    /// <summary>
    /// Outcome of <see cref="Program.DownloadFile"/>.
    /// </summary>
    public enum FileDownloadStatus
    {
        Success,
        SuccessFromCache,
        Failed
    }
}
