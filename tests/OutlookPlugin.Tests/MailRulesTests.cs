using System.IO;
using System.Linq;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Helpers.OutlookApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using Xunit;

namespace OutlookPlugin.Tests
{
    /// <summary>The attachment rules the send job rests on, on a mail of the NetOffice stand-in's Outlook.</summary>
    public class MailRulesTests
    {
        [Fact]
        public void AutoUploadTakesUnmarkedStoredFilesThenDeletesThemAndCleansMarkers()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // Each file contains its own name, so no attachment is empty.
                string File(string name) { var path = Path.Combine(dir, name); System.IO.File.WriteAllText(path, name); return path; }
                var mail = (MailItem)new Application().CreateItem(OlItemType.olMailItem);
                var helper = new OutlookMailItemHelper(mail.ToInterface());
                string[] Taken() => helper.GetAttachmentsForAutoUpload().Select(a => a.Index + a.FileName).ToArray();

                mail.Attachments.Add(File("a.pdf"));
                // A by-reference attachment is never offered for auto upload.
                mail.Attachments.Add(File("link.txt"), OlAttachmentType.olByReference);
                var fromWorkplace = mail.Attachments.Add(File("b.docx"));
                mail.Attachments.Add(File("b.docx"));
                // Markers are kept by file name in the WorkplaceAttachments user property, joined
                // with '|'.
                helper.AddWorkplaceAttachment(new UserPropertyAttachment(fromWorkplace));
                helper.AddWorkplaceAttachment(new UserPropertyAttachment(mail.Attachments.Add(File("c.zip"))));

                // A marked name covers as many attachments of that name as it was marked.
                Assert.Equal(new[] { "1a.pdf", "4b.docx" }, Taken());
                Assert.Equal("b.docx|c.zip", mail.UserProperties.Find("WorkplaceAttachments").Value);

                // Removing a marked attachment removes its marker; unmarked names change nothing.
                helper.RemoveWorkplaceAttachment(fromWorkplace);
                // Attachments[1] is a.pdf, which is unmarked, so nothing changes; neither call
                // removes the attachment itself.
                helper.RemoveWorkplaceAttachment(mail.Attachments[1]);
                Assert.Equal(new[] { "1a.pdf", "3b.docx", "4b.docx" }, Taken());

                // Deleting shifts the indexes, so c.zip becomes index 2.
                helper.DeleteAttachments(helper.GetAttachmentsForAutoUpload());
                Assert.Equal(new[] { "link.txt", "c.zip" }, mail.Attachments.Select(a => a.FileName));
                // Cleaning drops the whole property, which makes c.zip eligible for upload again.
                helper.CleanWorkplaceAttachments();
                Assert.Null(mail.UserProperties.Find("WorkplaceAttachments"));
                Assert.Equal(new[] { "2c.zip" }, Taken());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
