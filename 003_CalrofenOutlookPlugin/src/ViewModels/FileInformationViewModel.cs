/*
 * Details pane for the selected FileInfo. Setting SelectedFileInfo raises change notifications for
 * each property derived from it, so all bindings refresh together. The link can be opened in the
 * browser, which accepts only absolute http or https addresses, or copied to the clipboard. Both
 * actions do nothing on an empty link and log their failures instead of throwing.
 */
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Diagnostics;
using System.Windows;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class FileInformationViewModel : BaseViewModel
    {
        /// <summary>
        /// Placeholder shown when there is no changer name to show.
        /// </summary>
        private const string EmptyFieldValue = "-";
        private static readonly Logger Log = LogManager.GetLogger("FileInformationViewModel");
        private FileInfo selectedFileInfo;

        public FileInformationViewModel(IViewModelComposite composite) : base(composite)
        {
        }

        public FileInfo SelectedFileInfo
        {
            get => selectedFileInfo;
            set
            {
                if (value == selectedFileInfo)
                {
                    return;
                }

                selectedFileInfo = value;
                SelectedFileInfoPropertyChanged();
            }
        }

        /// <summary>
        /// Shows "-" when nothing is selected, or for a folder whose ParentFolderId differs from
        /// NoParentFolderIdValue. Files and parentless folders show the changer's name.
        /// </summary>
        public string FileInfoChangedByUserName =>
            SelectedFileInfo == null || (SelectedFileInfo.IsFolder && SelectedFileInfo.ParentFolderId != FileInfo.NoParentFolderIdValue)
                ? EmptyFieldValue
                : SelectedFileInfo.ChangedByUserName;

        public bool ShowFileInformation => selectedFileInfo != null;

        public bool ShowNoFileSelected => selectedFileInfo == null;

        public string FileLinkCopyToolTip => LocalizedStrings.FileInformationView_Link_CopyIcon_Tooltip;

        public string IconCopyFileLink => BrandingImages.GetEditCopyIcon();

        public bool IsIconCopyFileLinkVisible => !string.IsNullOrWhiteSpace(selectedFileInfo?.FileLink);

        public string FileInfoDateText
        {
            get
            {
                // Only parentless folders are labelled "Created". Everything else, including no
                // selection, is labelled "Modified".
                if (SelectedFileInfo != null && SelectedFileInfo.ParentFolderId == FileInfo.NoParentFolderIdValue && SelectedFileInfo.IsFolder)
                {
                    return LocalizedStrings.FileInformationView_Created_Text;
                }

                return LocalizedStrings.FileInformationView_Modified_Text;
            }
        }

        public string FileInformationView_ContextMenu_Copy => LocalizedStrings.FileInformationView_ContextMenu_Copy;

        public void NavigateFileLinkAction()
        {
            string fileLink = selectedFileInfo?.FileLink;
            if (!string.IsNullOrWhiteSpace(fileLink))
            {
                if (!Uri.TryCreate(fileLink, UriKind.Absolute, out var linkUri) ||
                    (linkUri.Scheme != Uri.UriSchemeHttp && linkUri.Scheme != Uri.UriSchemeHttps))
                {
                    Log.Error("File link is not a web address and was not opened (Link={0}).", fileLink);
                    return;
                }

                try
                {
                    Process.Start(linkUri.AbsoluteUri);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to open file link in browser.");
                }
            }
        }

        public void CopyFileLinkToClipboard()
        {
            string fileLink = selectedFileInfo?.FileLink;
            if (!string.IsNullOrWhiteSpace(fileLink))
            {
                try
                {
                    // Another process can hold the clipboard. A failure here is logged and
                    // ignored.
                    Clipboard.SetDataObject(fileLink);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to copy link to clipboard.");
                }
            }
        }

        /// <summary>
        /// Must list every property derived from selectedFileInfo. Any new derived property needs
        /// its own line here, or its binding stays stale.
        /// </summary>
        private void SelectedFileInfoPropertyChanged()
        {
            NotifyOfPropertyChange(() => SelectedFileInfo);
            NotifyOfPropertyChange(() => ShowFileInformation);
            NotifyOfPropertyChange(() => ShowNoFileSelected);
            NotifyOfPropertyChange(() => IsIconCopyFileLinkVisible);
            NotifyOfPropertyChange(() => FileInfoDateText);
            NotifyOfPropertyChange(() => FileInfoChangedByUserName);
        }
    }
}
