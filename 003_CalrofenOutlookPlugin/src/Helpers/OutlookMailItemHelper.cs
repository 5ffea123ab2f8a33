using System.Collections.Generic;
using System.Linq;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using Calrofen.OutlookPlugin.Helpers.MailItemHelper;

namespace Calrofen.OutlookPlugin.Helpers
{
    /// <summary>
    /// An attachment of a mail that can be uploaded.
    /// </summary>
    public interface IAttachment
    {
        string FileName { get; }

        int Index { get; }

        int Position { get; }

        void SaveAsFile(string path);

        void Delete();
    }

    /// <summary>
    /// An Outlook attachment, which the plugin records by its file name in the mail's
    /// Workplace attachments user property when it came from Workplace.
    /// </summary>
    public class UserPropertyAttachment : IAttachment
    {
        public UserPropertyAttachment(Attachment attachment)
        {
            Attachment = attachment;
        }

        public Attachment Attachment { get; }

        public string FileName => Attachment.FileName;

        public int Index => Attachment.Index;

        public int Position => Attachment.Position;

        public OlAttachmentType Type => Attachment.Type;

        public void SaveAsFile(string path)
        {
            Attachment.SaveAsFile(path);
        }

        public void Delete()
        {
            Attachment.Delete();
        }
    }

    /// <summary>
    /// The plugin's rules for the attachments of a mail. Files the plugin attached from Workplace
    /// are marked in a user property of the mail, so sending does not upload them again; the
    /// marks are removed with their attachment and cleaned before the mail leaves.
    /// </summary>
    public class OutlookMailItemHelper
    {
        /// <summary>
        /// Holds the file names of the marked attachments, separated by '|', which no file name
        /// contains.
        /// </summary>
        public const string WorkplaceAttachmentsPropertyName = "WorkplaceAttachments";

        private const char Separator = '|';

        private readonly IMailItem mailItem;

        public OutlookMailItemHelper(IMailItem mailItem)
        {
            this.mailItem = mailItem;
        }

        /// <summary>
        /// Files stored in the mail (by value or an attached item) that are not marked; for a name
        /// marked n times, the first n attachments of that name count as marked.
        /// </summary>
        public IEnumerable<IAttachment> GetAttachmentsForAutoUpload()
        {
            var marked = GetMarkedFileNames();
            return mailItem.Attachments
                .Where(a => (a.Type == OlAttachmentType.olByValue || a.Type == OlAttachmentType.olEmbeddeditem) && !marked.Remove(a.FileName))
                .ToList();
        }

        public void AddWorkplaceAttachment(UserPropertyAttachment attachment)
        {
            var marked = GetMarkedFileNames();
            marked.Add(attachment.FileName);
            SetMarkedFileNames(marked);
        }

        /// <summary>
        /// Drops one mark of the removed attachment's file name; unmarked names change nothing.
        /// </summary>
        public void RemoveWorkplaceAttachment(Attachment attachment)
        {
            var marked = GetMarkedFileNames();
            if (marked.Remove(attachment.FileName))
            {
                SetMarkedFileNames(marked);
            }
        }

        /// <summary>
        /// Removes all marks, so the mail is sent without the plugin's user property.
        /// </summary>
        public void CleanWorkplaceAttachments()
        {
            mailItem.SetUserProperty(WorkplaceAttachmentsPropertyName, null);
        }

        public void DeleteAttachments(IEnumerable<IAttachment> attachments)
        {
            foreach (var attachment in attachments.ToList())
            {
                attachment.Delete();
            }
        }

        private List<string> GetMarkedFileNames()
        {
            var value = mailItem.GetUserProperty(WorkplaceAttachmentsPropertyName);
            return string.IsNullOrEmpty(value) ? new List<string>() : value.Split(Separator).ToList();
        }

        private void SetMarkedFileNames(List<string> fileNames)
        {
            mailItem.SetUserProperty(WorkplaceAttachmentsPropertyName, fileNames.Count == 0 ? null : string.Join(Separator.ToString(), fileNames));
        }
    }
}
