using System;
using System.Collections.Generic;
using System.IO;

using System.Reflection;

namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// Maps file kinds, sizes and states to manifest resource names of PNG icons in this assembly.
    /// </summary>
    public class PelvaLiningImages : IBrandingImages
    {
        /// <summary>
        /// These prefixes must match the embedded resource names, which follow the project's
        /// default namespace and folder layout.
        /// </summary>
        private const string FileIconsSmallSizeResourcePath = "Calrofen.OutlookPlugin.Images.FileIcons._18x18";
        private const string FileIconsLargeSizeResourcePath = "Calrofen.OutlookPlugin.Images.FileIcons._32x32";
        private const string FileIconsExtraLargeSizeResourcePath = "Calrofen.OutlookPlugin.Images.FileIcons._128x128";
        private const string UserInterfaceResourcePath = "Calrofen.OutlookPlugin.Images.UserInterface";
        /// <summary>
        /// Built once in the static constructor and shared by all instances; lookups ignore case.
        /// </summary>
        private static readonly IDictionary<string, string> FileIconMapping;
        private const string DefaultIconFileName = "FILE";

        static PelvaLiningImages()
        {
            FileIconMapping = GetDefaultMappings();
        }

        public string WindowIconResourceName
        {
            get { return "Calrofen.OutlookPlugin.Images.WindowIcon.ico"; }
        }

        /// <summary>
        /// ExtraLarge uses the "18" suffix for the loading icon, because only Large changes it; the
        /// non-loading icon is "PROJECT" at every size.
        /// </summary>
        public string GetIconNameForProject(FileIconSize size, FileIconState state)
        {
            string smallImageSize = "18";
            if (size == FileIconSize.Large)
            {
                smallImageSize = "32";
            }

            string iconFileName = "PROJECT";
            if (state == FileIconState.Loading)
            {
                iconFileName = $"icon_loading_{smallImageSize}";
            }

            return GetIconPath(size, iconFileName);
        }

        /// <summary>
        /// Small gives "icon_folder_18" or "icon_folder_loading_18"; Large gives the same with
        /// "32"; ExtraLarge always gives "FOLDER", whatever the state.
        /// </summary>
        public string GetIconNameForFolder(FileIconSize size, FileIconState state)
        {
            string iconNamePrefix = "icon_folder_";
            string iconLoadingSuffix = "";
            if (state == FileIconState.Loading)
            {
                iconLoadingSuffix = "loading_";
            }

            string imageSizeSuffix = "18";
            if (size == FileIconSize.Large)
            {
                imageSizeSuffix = "32";
            }

            string iconFileName = iconNamePrefix + iconLoadingSuffix + imageSizeSuffix;

            if (size == FileIconSize.ExtraLarge)
            {
                iconFileName = "FOLDER";
            }

            return GetIconPath(size, iconFileName);
        }
        
        /// <summary>
        /// The extension is expected without a leading dot: "PDF" matches "pdf", but ".pdf" falls
        /// back to "FILE". A null extension makes TryGetValue throw.
        /// </summary>
        public string GetIconNameForExtension(string extension, FileIconSize size)
        {
            string iconFileName;
            if (!FileIconMapping.TryGetValue(extension, out iconFileName))
            {
                iconFileName = DefaultIconFileName;
            }

            // Returns null for a size value outside Small, Large and ExtraLarge.
            return GetIconPath(size, iconFileName);
        }

        public string GetWindowTitleImage()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_calrofen_128x128");
        }

        /// <summary>
        /// Returns null when no resource has that name.
        /// </summary>
        public Stream GetResourceStream(string resourceName)
        {
            return GetType().Assembly.GetManifestResourceStream(resourceName);
        }

        public string GetSettingsViewTitleIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_view_wheel_white_28x28");
        }

        public string GetSettingsViewHelpTitleIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_view_help_blue_28x28");
        }

        public string GetSettingsViewAboutTitleIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_view_detail_blue_28x28");
        }

        public string GetSettingsViewUploadAttachmentsTitleIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_view_link_blue_28x28");
        }

        public string GetSettingsHelpGlobeIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_help_globe_black_16x16");
        }

        public string GetSettingsHelpLetterIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_help_letter_black_16x16");
        }

        public string GetSettingsHelpPhoneIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_help_phone_16x16");
        }

        public string GetSettingsHelpQuestionIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_help_question_35x35");
        }

        public string GetSettingsHelpLightBulbIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_settings_help_lightbulb_black_35x35");
        }

        public string GetEditCopyIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_edit_copy_16x16");
        }

        public string GetRefreshArrowIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_refresh_arrow_32x32");
        }

        public string GetBreadCrumbSeparatorIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_breadcrumb_separator_12x24");
        }

        public string GetClearButtonIcon()
        {
            return CreateImageResourcePath(UserInterfaceResourcePath, "icon_clearbutton_16x16");
        }

        /// <summary>
        /// Keys must stay unique, since a duplicate key in this collection initializer throws when
        /// the static constructor runs.
        /// </summary>
        internal static IDictionary<string, string> GetDefaultMappings()
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                   {
                       {"zip", "ARCHIVE"},
                       {"zipx", "ARCHIVE"},
                       {"rar", "ARCHIVE"},
                       {"iso", "ARCHIVE"},
                       {"tar", "ARCHIVE"},
                       {"gz", "ARCHIVE"},
                       {"7z", "ARCHIVE"},
                       {"cab", "ARCHIVE"},
                       {"dmg", "ARCHIVE"},
                       {"sfx", "ARCHIVE"},
                       {"wav", "AUDIO"},
                       {"mp3", "AUDIO"},
                       {"wma", "AUDIO"},
                       {"ogg", "AUDIO"},
                       {"m4a", "AUDIO"},
                       {"m4p", "AUDIO"},
                       {"java", "CODE"},
                       {"c", "CODE"},
                       {"cpp", "CODE"},
                       {"as", "CODE"},
                       {"js", "CODE"},
                       {"php", "CODE"},
                       {"py", "CODE"},
                       {"rb", "CODE"},
                       {"xls", "EXCEL"},
                       {"xlsx", "EXCEL"},
                       {"xlsm", "EXCEL"},
                       {"xlt", "EXCEL"},
                       {"xltx", "EXCEL"},
                       {"xlw", "EXCEL"},
                       {"swf", "FLASH"},
                       {"html", "HTML"},
                       {"htm", "HTML"},
                       {"css", "HTML"},
                       {"ai", "ILLUSTRATOR"},
                       {"bmp", "IMAGE"},
                       {"gif", "IMAGE"},
                       {"jpeg", "IMAGE"},
                       {"jpg", "IMAGE"},
                       {"jpe", "IMAGE"},
                       {"tif", "IMAGE"},
                       {"tiff", "IMAGE"},
                       {"dcm", "IMAGE"},
                       {"ico", "IMAGE"},
                       {"dip", "IMAGE"},
                       {"odg", "IMAGE"},
                       {"fodg", "IMAGE"},
                       {"svg", "IMAGE"},
                       {"png", "IMAGE"},
                       {"indd", "INDESIGN"},
                       {"msg", "MESSAGE"},
                       {"eml", "MESSAGE"},
                       {"pdf", "PDF"},
                       {"psd", "PHOTOSHOP"},
                       {"ppt", "POWERPOINT"},
                       {"pptx", "POWERPOINT"},
                       {"pptm", "POWERPOINT"},
                       {"pps", "POWERPOINT"},
                       {"ppsx", "POWERPOINT"},
                       {"potx", "POWERPOINT"},
                       {"pot", "POWERPOINT"},
                       {"dwf", "PRESENTATION"},
                       {"dwg", "PRESENTATION"},
                       {"vsd", "PRESENTATION"},
                       {"odp", "PRESENTATION"},
                       {"fodp", "PRESENTATION"},
                       {"ods", "SPREADSHEET"},
                       {"fods", "SPREADSHEET"},
                       {"rtf", "TEXT"},
                       {"txt", "TEXT"},
                       {"odt", "TEXT"},
                       {"fodt", "TEXT"},
                       {"avi", "VIDEO"},
                       {"mpg", "VIDEO"},
                       {"wmv", "VIDEO"},
                       {"mpeg", "VIDEO"},
                       {"mpe", "VIDEO"},
                       {"mov", "VIDEO"},
                       {"qt", "VIDEO"},
                       {"mp4", "VIDEO"},
                       {"3gp", "VIDEO"},
                       {"m4v", "VIDEO"},
                       {"doc", "WORD"},
                       {"docx", "WORD"},
                       {"docm", "WORD"},
                       {"dot", "WORD"},
                       {"dotx", "WORD"},
                       {"pages", "PAGES"},
                       {"key", "KEYNOTE"},
                       {"keynote", "KEYNOTE"},
                       {"numbers", "NUMBERS"}
                   };
        }

        /// <summary>
        /// For example, Large and "PDF" give
        /// "Calrofen.OutlookPlugin.Images.FileIcons._32x32.PDF.png".
        /// </summary>
        private static string GetIconPath(FileIconSize size, string iconFileName)
        {
            switch (size)
            {
                case FileIconSize.Small:
                    return CreateImageResourcePath(FileIconsSmallSizeResourcePath, iconFileName);
                case FileIconSize.Large:
                    return CreateImageResourcePath(FileIconsLargeSizeResourcePath, iconFileName);
                case FileIconSize.ExtraLarge:
                    return CreateImageResourcePath(FileIconsExtraLargeSizeResourcePath, iconFileName);
            }

            return null;
        }

        private static string CreateImageResourcePath(string resourcePath, string imageName)
        {
            // imageName excludes the extension; ".png" is always appended.
            return $"{resourcePath}.{imageName}.png";
        }
    }
}
