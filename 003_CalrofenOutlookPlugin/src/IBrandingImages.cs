using System.IO;

namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// Names of the brand's image resources and access to their content.
    /// </summary>
    public interface IBrandingImages
    {
        string WindowIconResourceName { get; }

        string GetIconNameForProject(FileIconSize size, FileIconState state);

        string GetIconNameForFolder(FileIconSize size, FileIconState state);

        /// <summary>
        /// The extension is given without the leading dot.
        /// </summary>
        string GetIconNameForExtension(string extension, FileIconSize size);

        string GetWindowTitleImage();

        /// <summary>
        /// Returns null when the brand has no resource of that name.
        /// </summary>
        Stream GetResourceStream(string resourceName);

        string GetSettingsViewTitleIcon();

        string GetSettingsViewHelpTitleIcon();

        string GetSettingsViewAboutTitleIcon();

        string GetSettingsViewUploadAttachmentsTitleIcon();

        string GetSettingsHelpGlobeIcon();

        string GetSettingsHelpLetterIcon();

        string GetSettingsHelpPhoneIcon();

        string GetSettingsHelpQuestionIcon();

        string GetSettingsHelpLightBulbIcon();

        string GetEditCopyIcon();

        string GetRefreshArrowIcon();

        string GetBreadCrumbSeparatorIcon();

        string GetClearButtonIcon();
    }

    public enum FileIconSize
    {
        Small,
        Large,
        ExtraLarge
    }

    public enum FileIconState
    {
        Normal,
        Loading
    }
}
