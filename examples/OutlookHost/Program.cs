// Plays Outlook's part for the add-in, as Outlook can't be had: with the NetOffice stand-in's in-memory Outlook it
// creates ObveniaOutlookAddIn, connects it, asks for both ribbons, presses the add-in's buttons on a new mail in an
// inspector and sends the mail, with a recipient, a subject and an attachment. The dialogs are WPF windows, so this
// runs on Windows.
using System;
using System.IO;
using Calrofen.OutlookPlugin;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.Tools;
using Document = NetOffice.WordApi.Document;

namespace OutlookHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Outlook's process has no managed entry assembly, and the add-in relies on that (it sets WPF's
            // Application.ResourceAssembly). In a second AppDomain Assembly.GetEntryAssembly() is null as well.
            AppDomain.CreateDomain("Outlook", null, AppDomain.CurrentDomain.SetupInformation).DoCallBack(Run);
        }

        private static void Run()
        {
            var outlook = new Application();
            var addIn = new ObveniaOutlookAddIn();
            Array custom = new object[0];
            ((IDTExtensibility2)addIn).OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);

            Console.WriteLine(addIn.GetCustomUI(Constants.OutlookMailComposeRibbonId));
            Console.WriteLine(addIn.GetCustomUI(Constants.OutlookExplorerRibbonId));

            var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Display();
            var inspector = (Inspector)outlook.ActiveWindow();
            var editor = (Document)inspector.WordEditor;
            var button = new IRibbonControl(inspector);
            Console.WriteLine($"Pressing '{addIn.btnAttachFile_GetLabel(button)}'");
            addIn.btnAttachFile_Action(button);
            Console.WriteLine($"Pressing '{addIn.btnUploadFiles_GetLabel(button)}'");
            addIn.btnUploadFiles_Action(button);
            Console.WriteLine($"Pressing '{addIn.btnShowSettings_GetLabel(button)}'");
            addIn.btnShowSettings_Action(button);

            var file = Path.Combine(Path.GetTempPath(), "OutlookHost report.txt");
            File.WriteAllText(file, "Figures of the quarter.");
            mail.To = "anna@example.com";
            mail.Subject = "Quarterly report";
            mail.Attachments.Add(file);
            Console.WriteLine($"Sending the mail with the attachment '{Path.GetFileName(file)}'");
            mail.Send();
            Console.WriteLine($"Mail text: {mail.Body}");
            foreach (var link in editor.Hyperlinks) Console.WriteLine($"Link: {link.TextToDisplay} -> {link.Address}");
            foreach (var attachment in mail.Attachments) Console.WriteLine($"Attachment: {attachment.FileName}");

            // Outlook raises Quit first, then disconnects its add-ins.
            outlook.Quit();
            ((IDTExtensibility2)addIn).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }
}
