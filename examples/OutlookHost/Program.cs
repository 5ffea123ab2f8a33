// Plays Outlook's part for the add-in, as Outlook can't be had: with the NetOffice stand-in's in-memory Outlook it
// creates ObveniaOutlookAddIn, connects it, asks for both ribbons, and presses the add-in's buttons on a new mail in
// an inspector. The dialogs are WPF windows, so this runs on Windows.
using System;
using Calrofen.OutlookPlugin;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.Tools;

namespace OutlookHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var outlook = new Application();
            var addIn = new ObveniaOutlookAddIn();
            Array custom = new object[0];
            ((IDTExtensibility2)addIn).OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);

            Console.WriteLine(addIn.GetCustomUI(Constants.OutlookMailComposeRibbonId));
            Console.WriteLine(addIn.GetCustomUI(Constants.OutlookExplorerRibbonId));

            var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Display();
            var button = new IRibbonControl(outlook.ActiveWindow());
            Console.WriteLine($"Pressing '{addIn.btnAttachFile_GetLabel(button)}'");
            addIn.btnAttachFile_Action(button);
            Console.WriteLine($"Pressing '{addIn.btnShowSettings_GetLabel(button)}'");
            addIn.btnShowSettings_Action(button);
            Console.WriteLine($"Mail text: {mail.Body}");

            // Outlook raises Quit first, then disconnects its add-ins.
            outlook.Quit();
            ((IDTExtensibility2)addIn).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }
}
