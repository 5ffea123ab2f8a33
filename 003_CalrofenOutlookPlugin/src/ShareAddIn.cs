/*
 * Outlook COM add-in that, once connected, hooks Outlook's inspector and explorer windows, loads
 * branding and a Caliburn.Micro bootstrapper, and then supplies ribbon XML, labels and icons and
 * runs ribbon actions that put shared-file links or files into the message being written.
 * OnConnectionHandler is the entry point: it subscribes to new inspectors and explorers so each
 * opened MailItem gets send, close and attachment-remove handlers, and it sets Initialized only
 * after the container, localized strings and configuration are ready. Strings, Branding,
 * BrandImages and RibbonIcons stay null until the bootstrapper has run, and services are fetched
 * through IoC. On send, attachments can be uploaded and replaced by links typed into the Word
 * editor before the signature, and the send is cancelled when that fails. Background login and the
 * registry resiliency entry start only after a load that completes.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Markup;
using Autofac;
using Caliburn.Micro;
using Microsoft.Toolkit.Wpf.UI.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.Tools;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

using Calrofen.OutlookPlugin.Annotations;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Converters;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Helpers.OutlookApi;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.Integration.Interop;
using Calrofen.OutlookPlugin.ViewModels;

using SystemInterface.Microsoft.Win32;

using Clipboard = System.Windows.Clipboard;
using File = System.IO.File;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using UserControl = System.Windows.Controls.UserControl;

using Application = NetOffice.OutlookApi.Application;
using Inspector = NetOffice.OutlookApi.Inspector;

using MailItemNamespace = Calrofen.OutlookPlugin.Helpers.MailItemHelper;

#endregion

namespace Calrofen.OutlookPlugin
{
  /// <summary>
  ///   Outlook add-in for sharing files as public links.
  /// </summary>
  [ComVisible(true)]
  [Guid("75D8ADDA-46F2-476C-915A-4F62B690CA2D")]
  public class ShareAddIn : OutlookAddInBase
  {
    /// <summary>
    /// Character code 11, typed after each link in InsertFormattedPublicLinkToEmail; in a Word
    /// document it acts as a manual line break, so the next icon and link start on a new line
    /// within the same paragraph.
    /// </summary>
    private static readonly string VerticalTab = char.ConvertFromUtf32(11);

    /// <summary>
    /// The error code for unspecified Windows error -2147467259
    /// </summary>
    private static readonly string UnspecifiedErrorHResult = "-2147467259";

    /// <summary>
    /// Holds the ribbon object Office passes to Ribbon_Load.
    /// </summary>
    private IRibbonUI ribbon;

    /// <summary>
    /// Created in OnConnectionHandler after the bootstrapper, with the culture taken from Outlook's
    /// UI language; it is null before that, and it is assigned before Initialized becomes true.
    /// </summary>
    private LocalizedStrings Strings;

    /// <summary>
    /// Created in the static constructor after ConfigureLogging, so the logger uses the XML
    /// configuration when that file was found.
    /// </summary>
    private static Logger Log;

    /// <summary>
    /// Set by ConfigureLogging from the executing assembly's version and later passed on as
    /// SharedData.ClientApiClientVersion.
    /// </summary>
    private static string PluginAssemblyVersion;

    /// <summary>
    ///   Gets a value indicating whether the root dependency injection container is initialized.
    ///   If initialization failed, then we cannot mark client as initialized.
    /// </summary>
    public bool Initialized { get; set; }

    /// <summary>
    ///   Brand container used by the plugin.
    ///   Empty brand is provided if brand container cannot be loaded.
    /// </summary>
    public IBranding Branding { get; set; }

    /// <summary>
    ///   Local cache of images loaded from branding container.
    ///   They are needed for generating Ribbon UI images because Ribbon UI cannot access resources in brand container.
    /// </summary>
    protected IBrandingImages BrandImages { get; set; }

    /// <summary>
    ///   Local cache of some of images loaded from branding container.
    ///   They are needed for generating Ribbon UI images because Ribbon UI cannot access resources in brand container.
    /// </summary>
    protected IBrandingRibbonIcons RibbonIcons { get; set; }

    /// <summary>
    /// Returns null here; a derived class can override it.
    /// </summary>
    protected virtual string BrandName
    {
      get { return null; }
    }

    /// <summary>
    ///   This object provides all application dependent logic, for more details please check
    ///   https://github.com/Caliburn-Micro/Caliburn.Micro.
    /// </summary>
    private AppBootstrapper bootstrapper;

    /// <summary>
    ///   Token that must be used to cancel background login.
    /// </summary>
    private CancellationTokenSource backgroundLoginToken;

    /// <summary>
    ///   Objects for listening to events inside inspectors.
    ///   NetOffice API do not exposes events on Outlook.Inspectors.
    ///   It exposes events on Outlook.Inspector, but it is object with single inspector
    ///   so we cannot subscribe to events when additional windows are opened and closed.
    /// </summary>
    private Inspectors inspectors;

    /// <summary>
    ///   Objects for listening to events inside explorers.
    ///   NetOffice API do not exposes events on Outlook.Explorers.
    ///   It exposes events on Outlook.Explorer, but it is object with single explorer
    ///   so we cannot subscribe to events when additional windows are opened and closed.
    /// </summary>
    private Explorers explorers;

    /// <summary>
    /// Runs before the first instance constructor, so logging is configured and the
    /// unhandled-exception hook is in place before the constructor writes its first log entry.
    /// </summary>
    static ShareAddIn()
    {
      ConfigureLogging();
      Log = LogManager.GetLogger("ShareAddIn");
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }

    /// <summary>
    /// The stopwatch started here measures load time; OnConnectionHandler logs elapsed milliseconds
    /// at each stage and stops and clears it in its finally block.
    /// </summary>
    public ShareAddIn()
    {
      stopwatch = new Stopwatch();
      stopwatch.Start();
      Log.Trace("LOADING - START");
      Log.Info("Outlook Plugin version {0}.", PluginAssemblyVersion);
            Log.Trace("ShareAddIn instance constructor called.");

      // Connection and disconnection are the add-in's lifecycle hooks; all real setup is deferred
      // to OnConnectionHandler, which receives the Outlook application object.
      OnConnection += OnConnectionHandler;
      OnDisconnection += OnDisconnectionHandler;
    }

    /// <summary>
    /// Registered per mail item by MailItem_RegisterEvents, but it does not use the item that
    /// raised the event: it looks up the item being edited, first the active inspector's current
    /// item, then the active explorer's inline response, and returns without change when neither is
    /// a MailItem.
    /// </summary>
    public void MailItem_AttachmentRemoveEvent(NetOffice.OutlookApi.Attachment attachment)
    {
      // Try to get mail item from Inspector or from Explorer (reading or replying in explorer)
      NetOffice.OutlookApi.MailItem mailItem = null;

      NetOffice.OutlookApi._Inspector inspector = GlobalHelperModules.GlobalModule.ActiveInspector();
      if (inspector != null)
      {
        mailItem = inspector.CurrentItem as NetOffice.OutlookApi.MailItem;
      }

      NetOffice.OutlookApi._Explorer explorer = GlobalHelperModules.GlobalModule.ActiveExplorer();
      if (mailItem == null && explorer != null)
        mailItem = explorer.ActiveInlineResponse as NetOffice.OutlookApi.MailItem;

      if (mailItem == null)
      {
        Log.Trace("MailItem was not presented in Inspector neither in Explorer!");
        return;
      }
      // The helper wraps the mail item and removes its record of the removed attachment, so a
      // later send does not treat that file as one added from the shared storage.
      OutlookMailItemHelper outlookMailItem = new OutlookMailItemHelper(mailItem.ToInterface());

      outlookMailItem.RemoveWorkplaceAttachment(attachment);

      Log.Trace("Outlook.MailItem.Attachments.Remove handler.");
    }

    /// <summary>
    /// Reads IsAutoUploadEnabled, which holds the enum's numeric value as text, as written with
    /// Convert.ToUInt16 by ShowAutomaticUploadDialog and by the send error path. A missing or blank
    /// value gives Ask. Otherwise the text is parsed and cast, so "2" becomes
    /// (AutomaticUploadOption)2, and text that does not parse leaves parsedOption at 0, which is
    /// cast the same way.
    /// </summary>
    private static AutomaticUploadOption GetUploadAttachmentOption(OutlookPluginConfiguration config)
    {
      string optionString = config.GetConfigurationValue("IsAutoUploadEnabled");
      AutomaticUploadOption option = AutomaticUploadOption.Ask;
      if (string.IsNullOrWhiteSpace(optionString))
      {
        return option;
      }

      int parsedOption;
      Int32.TryParse(optionString, out parsedOption);

      try
      {
        option = (AutomaticUploadOption)parsedOption;
      }
      catch (Exception)
      {
        option = AutomaticUploadOption.Ask;
      }

      return option;
    }

    /// <summary>
    ///   Method invoked when user closes e-mail in which files was uploaded.
    /// </summary>
    /// <param name="cancel"></param>
    private void MailItem_CloseEvent(ref bool cancel)
    {
      // Attached and detached together with the send handler; it only writes a trace entry.
      Log.Trace("MailItem_CloseEvent");
    }

    /// <summary>
    ///   Method BeforeSendEvent is an upload attachments handler.
    ///   Please change name of the method if you change the connection in 'ShareAddIn.cs' file.
    /// </summary>
    private void MailItem_BeforeSendEvent(ref bool cancel)
    {
      // Sending waits on this handler; setting cancel to true keeps the message open and unsent,
      // so every failure path below sets it, while the "no upload" paths return with cancel
      // untouched and the mail goes out with its original attachments.
      Log.Trace("MailItem_BeforeSendEvent");

      try
      {
        // The configuration is read on every send, so a "don't ask again" choice saved during one
        // send applies to the next.
        var currentConfig = IoC.Get<OutlookPluginConfiguration>();
        AutomaticUploadOption option = GetUploadAttachmentOption(currentConfig);
        if (option == AutomaticUploadOption.Disabled)
        {
          Log.Debug("Attachments auto-upload is disabled. Skipping auto-upload.");
          return;
        }

        MailItem mailItem = null;
        // The type of Outlook's active window decides where the mail comes from: an inspector
        // window uses the inspector's current item, an explorer uses its inline reply. Checking
        // the window type keeps an open but inactive inspector from being used when the user sends
        // from the reading pane.
        Object activeWindow = explorers.Application.ActiveWindow();
        bool isInspector = activeWindow is Inspector;
        bool isExplorer = activeWindow is Explorer;

        NetOffice.OutlookApi._Inspector inspector = GlobalHelperModules.GlobalModule.ActiveInspector();
        if (isInspector && inspector != null)
        {
          mailItem = inspector.CurrentItem as MailItem;
        }

        NetOffice.OutlookApi._Explorer explorer = GlobalHelperModules.GlobalModule.ActiveExplorer();
        if (mailItem == null && isExplorer && explorer != null)
        {
          mailItem = explorer.ActiveInlineResponse as NetOffice.OutlookApi.MailItem;
        }

        if (mailItem == null)
        {
          Log.Trace("MailItem was not presented in Inspector neither in Explorer!");
          return;
        }
        // The Word editor is needed because links are typed into the body; without one the method
        // returns and the mail is sent with its attachments unchanged.
        NetOffice.WordApi.Document documentEditor = null;

        // Get word editor for inspectors
        if (isInspector && inspector != null)
        {
          documentEditor = inspector.GetWordEditorSafe();
        }

        // Get word editor for explorers
        if (documentEditor == null && explorer != null && explorer.ActiveInlineResponse != null)
        {
          documentEditor = explorer.ActiveInlineResponseWordEditor as NetOffice.WordApi.Document;
        }

        if (documentEditor == null)
        {
          Log.Trace("Outlook.Explorer editor is null we can't insert public links.");
          return;
        }

        var helper = new OutlookMailItemHelper(mailItem.ToInterface());
        // ToList fixes the set of attachments once, so the plural check, the upload and the later
        // deletion all work on the same items.
        var attachments = helper.GetAttachmentsForAutoUpload().ToList();

        // When nothing qualifies for upload, any leftover attachment records are cleared before
        // the mail is sent.
        if (!attachments.Any())
        {
          Log.Debug("E-mail has no attachments for auto-upload.");

          // Cleanup URL attachments since attachment was removed.
          helper.CleanWorkplaceAttachments();
          return;
        }
        Log.Debug("E-mail has attachments. If auto-upload is enabled we will create public links automatically.");

        var loginProviders = IoC.Get<LoginProviders>();
        ClientApiSessionInfo sessionInfo = loginProviders.GetCachedSessionInfo();

        // The guest check only runs when a cached session and cached user info both exist;
        // otherwise the upload continues and the server decides. A guest account sends the
        // original files after the attachment records are cleared.
        if (sessionInfo != null)
        {
          var userInfoCache = IoC.Get<UserInfoCache>();
          UserInfo userInfo = userInfoCache.GetUserInfo(sessionInfo.UserId);
          if (userInfo != null)
          {
            if (userInfo.TeamGuest)
            {
              Log.Trace("User account type Guest (Connection) is not allowed to upload attachments.");
              helper.CleanWorkplaceAttachments();
              return;
            }
          }
        }

        PublicLinkParameters parameters = null;
        // For Ask the user chooses: No sends the original files, Cancel keeps the mail unsent, and
        // any other result goes on to upload with the link parameters chosen in the dialog. For
        // Enabled, parameters stays null and the upload uses its defaults.
        if (option == AutomaticUploadOption.Ask)
        {
          // The plural flag picks the description text, e.g. two attachments give true and the
          // wording for several files.
          ExtendedDialogResult dialogResult = ShowAutomaticUploadDialog(currentConfig, attachments.Count > 1);
          if (dialogResult.Result == DialogSimpleResult.No)
          {
            Log.Debug("User skipped the auto-upload of attachments.");
            helper.CleanWorkplaceAttachments();
            return;
          }

          if (dialogResult.Result == DialogSimpleResult.Cancel)
          {
            Log.Debug("User canceled sending email.");
            cancel = true;
            return;
          }

          parameters = dialogResult.PublicLinkParameters;
        }

        // The progress window has a fixed 580 by 220 size and cannot be resized.
        WindowsSettings windowsSettings = WpfHelpers.GetDefaultWindowSettings(BrandImages);
        windowsSettings.Height = 220;
        windowsSettings.Width = 580;
        windowsSettings.MinHeight = 220;
        windowsSettings.MinWidth = 580;
        windowsSettings.ResizeMode = System.Windows.ResizeMode.NoResize;
        windowsSettings.SizeToContent = System.Windows.SizeToContent.Manual;
        windowsSettings.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;

        var autoUploadViewModel = IoC.Get<UploadAttachmentsProgressViewModel>();
        var windowManager = IoC.Get<IWindowManager>();
        autoUploadViewModel.OutlookMailItem = mailItem;
        autoUploadViewModel.Attachments = attachments;
        autoUploadViewModel.PublicLinkParameters = parameters;

        Log.Info("Will auto-upload attachments.");

        // Result blocks this send handler until the progress dialog closes. Any result other than
        // true, meaning false or null, cancels the send so the mail does not leave with neither
        // links nor a finished upload.
        bool? progressDialogResult = windowManager.ShowDialogAsync(autoUploadViewModel, null, windowsSettings.ToDictionary()).Result;

        if (progressDialogResult != true)
        {
          cancel = true;
          return;
        }

        // Links are inserted before the originals are deleted; if insertion throws, the catch
        // below cancels the send while the attachments are still on the mail.
        InsertAutoUploadedLinksToEmail(documentEditor, autoUploadViewModel.UploadedFiles);

        Log.Trace("Deleting original attachments.");
        helper.DeleteAttachments(attachments);

        // Cleanup URL attachments since attachment was removed.
        helper.CleanWorkplaceAttachments();
      }
      catch (TaskCanceledException)
      {
        // A cancelled upload stops the send without the error dialog.
        cancel = true;
        Log.Trace("Uploaded attachment was canceled.");
      }
      catch (Exception ex)
      {
        // Any other failure also stops the send. A ClientApiException is shown through the message
        // mapped from its error code, and anything else through the general format with the
        // exception text.
        cancel = true;
        Log.Error(ex, "Error during uploading attachments");

        AutomaticUploadErrorViewModel errorViewModel = IoC.Get<AutomaticUploadErrorViewModel>();

        ClientApiException clientApiException = ex as ClientApiException;
        string htmlDescription = clientApiException == null ? Strings.BaseView_Error_FailedToShowWindow_Description_Format(ex.Message) : ClientApi.ClientApiErrorCode.GetUserFriendlyMessage(clientApiException.ErrorCode, Strings);

        ExtendedDialogOptions extendedDialogOptions = new ExtendedDialogOptions
        {
          CheckBoxContent = Strings.AutomaticUploadErrorView_CheckBox_DontShowAgain_Content,
          MainDescription = Strings.AutomaticUploadErrorView_MainDescription_Content,
          FooterDescription = Strings.AutomaticUploadErrorView_FooterDescription_Content,
          ExtendedDescription = htmlDescription,
          SystemIcon = SystemIcons.Error
        };

        ExtendedDialogResult dialogResult = this.ShowExtendedDialog(extendedDialogOptions, errorViewModel);
        // Only an OK with the "don't show again" box checked stores Disabled, which makes the next
        // sends skip the upload at the first check of this handler.
        if (dialogResult != ExtendedDialogResult.Empty && dialogResult.Result == DialogSimpleResult.Ok)
        {
          if (dialogResult.CheckBoxValue == true)
          {
            IoC.Get<OutlookPluginConfiguration>().SaveConfigurationData("IsAutoUploadEnabled", Convert.ToUInt16(AutomaticUploadOption.Disabled).ToString());
          }
        }
      }
    }

    /// <summary>
    /// Picks the insertion point before typing links: with a signature bookmark, the selection
    /// spans the signature and is then moved two paragraphs back; without one, the first HTML
    /// division is used the same way plus a new paragraph; otherwise the selection goes to the end
    /// of the story and starts a new paragraph. Word collections are 1-based, so HTMLDivisions[1]
    /// is the first division.
    /// </summary>
    private void InsertAutoUploadedLinksToEmail(NetOffice.WordApi.Document document, IEnumerable<FileInfo> uploadedFiles)
    {
      NetOffice.WordApi.Selection selection = document.Application.Selection;
      NetOffice.WordApi.Bookmark signature = document.GetEmailSignature();

      if (signature != null)
      {
        Log.Debug("Found e-mail signature in Word Document instance. Moving selection before the signature.");
        var signatureRange = signature.Range;
        selection.SetRange(signatureRange.Start, signatureRange.End);
        selection.Move(NetOffice.WordApi.Enums.WdUnits.wdParagraph, -2);
      }
      else if (document.HTMLDivisions.Count >= 1)
      {
        Log.Debug("Found HTMLDivision in Word Document instance. Moving selection before the first division.");
        var firstDivisionRange = document.HTMLDivisions[1].Range;
        selection.SetRange(firstDivisionRange.Start, firstDivisionRange.End);
        selection.Move(NetOffice.WordApi.Enums.WdUnits.wdParagraph, -2);
        selection.TypeParagraph();
      }
      else
      {
        Log.Debug("Neither signature nor HTMLDivision was found and New Message is expected. Moving selection to the end of message.");
        selection.Move(NetOffice.WordApi.Enums.WdUnits.wdStory, 1);
        selection.TypeParagraph();
      }

      Log.Debug("Inserting public links of auto-uploaded attachments to e-mail content.");

      // One empty paragraph before the links and one after them separate the block from the text
      // around it.
      selection.TypeParagraph();
      foreach (FileInfo fileInfo in uploadedFiles)
      {
        // InsertFormattedPublicLinkToEmail reads the application's Selection itself and only
        // inserts at a collapsed insertion point, so the selection prepared above must end
        // collapsed; each call leaves the caret after its link for the next one.
        InsertFormattedPublicLinkToEmail(fileInfo, fileInfo.FileLink, document);
      }

      selection.TypeParagraph();
      Log.Debug("Public links were inserted to e-mail.");
    }

    /// <summary>
    ///   This method is added for development debugging purposes in case there is more issues with NetOffice auto-generated
    ///   API.
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="mailItem"></param>
    private void DumpEditorObjectModel(NetOffice.WordApi.Document editor, MailItem mailItem)
    {
      // Each paragraph's and HTML division's range, text and layout values go to the trace log;
      // carriage returns and line feeds become a visible symbol so each text stays on one log
      // line. The mail item part writes only its start and end markers.
      Log.Trace("--- Document Editor Dump Start");

      Log.Trace($"Paragraphs count: {editor.Paragraphs.Count}");
      foreach (NetOffice.WordApi.Paragraph paragraph in editor.Paragraphs)
      {
        string text = paragraph.Range.Text.Replace('\r', '⏎');
        text = text.Replace('\n', '⏎');

        Log.Trace($"  p[Range]: {paragraph.Range.Start}:{paragraph.Range.End}");
        Log.Trace($"  p[Text]: {text}");
        Log.Trace($"  p[Divs.Count]: {paragraph.Range.HTMLDivisions.Count}");
        Log.Trace($"  p[Divs.NestingLevel]: {paragraph.Range.HTMLDivisions.NestingLevel}");
        Log.Trace("  ---");
      }

      Log.Trace($"Sections count: {editor.Sections.Count}");
      foreach (NetOffice.WordApi.Section section in editor.Sections)
      {
        Log.Trace($"  s[Range]: {section.Range.Start}:{section.Range.End}");
        Log.Trace("  ---");
      }

      Log.Trace($"Indexes count: {editor.Indexes.Count}");
      Log.Trace($"Signatures count: {editor.Signatures.Count}");
      Log.Trace($"StoryRanges count: {editor.StoryRanges.Count}");
      Log.Trace($"HTMLDivisions count: {editor.HTMLDivisions.Count}");

      foreach (NetOffice.WordApi.HTMLDivision div in editor.HTMLDivisions)
      {
        string text = div.Range.Text.Replace('\r', '⏎');
        text = text.Replace('\n', '⏎');
        Log.Trace($"  d[Range]: {div.Range.Start}:{div.Range.End}");
        Log.Trace($"  d[Text]: {text}");
        Log.Trace($"  d[Divs.Count]: {div.HTMLDivisions.Count}");
        Log.Trace($"  d[LeftIndent]: {div.LeftIndent}");
        Log.Trace($"  d[SpaceAfter]: {div.SpaceAfter}");
        Log.Trace($"  d[SpaceBefore]: {div.SpaceBefore}");
        Log.Trace("  ---");
      }

      Log.Trace("--- Document Editor Dump End");

      Log.Trace("--- MailItem Dump Start");

      Log.Trace("--- MailItem Dump End");
    }

    /// <summary>
    ///   User of the plugin can decide to enable or disable auto-upload of attachments.
    ///   We are asking this in the moment when user have added more files to email and wants to send it.
    /// </summary>
    /// <param name="config"> Plugin configuration. </param>
    /// <param name="usePluralLocalization"> True if description for multiple files should be used. </param>
    /// <returns> </returns>
    private ExtendedDialogResult ShowAutomaticUploadDialog(OutlookPluginConfiguration config, bool usePluralLocalization)
    {
      // The saved choice depends on the checkbox and the button: checked and Yes stores Enabled,
      // checked and No stores Disabled, unchecked and No stores Ask, and any other combination
      // stores nothing. For example, an unchecked Yes keeps the stored value, so the next send
      // asks again when it was Ask.
      AutomaticUploadViewModel dialogModel = IoC.Get<AutomaticUploadViewModel>();
      var sharedData = IoC.Get<SharedData>();

      ExtendedDialogOptions dialogOptions = new ExtendedDialogOptions
      {
        ButtonYesContent = Strings.CheckBoxDialogView_Button_AttachPublicLink_Content,
        ButtonNoContent = Strings.CheckBoxDialogView_Button_AttachOriginalFile_Content,
        CheckBoxContent = Strings.CheckBoxDialogView_CheckBox_DontAskAgain,
        MainDescription = Strings.CheckBoxDialogView_Description,
        UsePluralLocalization = usePluralLocalization
      };

      ExtendedDialogResult result = ShowExtendedDialog(dialogOptions, dialogModel);

      if (result != ExtendedDialogResult.Empty && result.CheckBoxValue == true)
      {
        if (result.Result == DialogSimpleResult.Yes)
        {
          config.SaveConfigurationData("IsAutoUploadEnabled", Convert.ToUInt16(AutomaticUploadOption.Enabled).ToString());
        }
        else if (result.Result == DialogSimpleResult.No)
        {
          config.SaveConfigurationData("IsAutoUploadEnabled", Convert.ToUInt16(AutomaticUploadOption.Disabled).ToString());
        }
      }
      else
      {
        if (result.Result == DialogSimpleResult.No)
        {
          config.SaveConfigurationData("IsAutoUploadEnabled", Convert.ToUInt16(AutomaticUploadOption.Ask).ToString());
        }
      }

      // Link parameters come from the view model whatever button was pressed;
      // MailItem_BeforeSendEvent only uses them after ruling out No and Cancel.
      result.PublicLinkParameters = dialogModel.GetEnableLinkParameters();
      return result;
    }

    /// <summary>
    /// The dialog is sized to its content with a 510 by 170 minimum; Height and Width are set to
    /// null so SizeToContent governs. The model is initialized with the options before it is shown,
    /// and the caller reads the outcome from model.Result, comparing it against
    /// ExtendedDialogResult.Empty.
    /// </summary>
    private ExtendedDialogResult ShowExtendedDialog(ExtendedDialogOptions options, BaseDialogViewModel model)
    {
      WindowsSettings windowsSettings = WpfHelpers.GetDefaultWindowSettings(BrandImages);
      windowsSettings.MinHeight = 170;
      windowsSettings.MinWidth = 510;
      windowsSettings.Height = null;
      windowsSettings.Width = null;
      windowsSettings.ResizeMode = System.Windows.ResizeMode.NoResize;
      windowsSettings.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
      windowsSettings.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;

      model.Initialize(options);

      var windowManager = IoC.Get<IWindowManager>();
      windowManager.ShowDialogAsync(model, null, windowsSettings.ToDictionary());

      return model.Result;
    }

    #region COM-Visible API

    /// <summary>
    /// Office asks for ribbon XML per ribbon id. Before Initialized is true no XML is returned, so
    /// a failed or denied load adds no buttons; the compose window and the explorer get separate
    /// embedded resources, and any other id gets null.
    /// </summary>
    public override string GetCustomUI(string ribbonId)
    {
      if (Initialized == false)
      {
        return null;
      }

      if (ribbonId == Constants.OutlookMailComposeRibbonId)
      {
        return GetResourceText("Calrofen.OutlookPlugin.AttachmentsRibbon.xml");
      }
      
      if (ribbonId == Constants.OutlookExplorerRibbonId)
      {
        return GetResourceText("Calrofen.OutlookPlugin.AttachmentsRibbonInlineResponse.xml");
      }

      return null;
    }

    /// <summary>
    /// Stores the ribbon object Office passes to this callback.
    /// </summary>
    [UsedImplicitly]
    public void Ribbon_Load(IRibbonUI ribbonUi)
    {
      ribbon = ribbonUi;
    }

    /// <summary>
    /// The active window's type tells ExecuteAttachFile whether control.Context is an inspector or
    /// an explorer.
    /// </summary>
    [UsedImplicitly]
    // ReSharper disable once InconsistentNaming
    public void btnAttachFile_Action(IRibbonControl control)
    {
      try
      {
        Log.Info("Executing Action: btnAttachFile_Action");
        Object activeWindow = explorers.Application.ActiveWindow();

        bool isInspector = activeWindow is Inspector;
        ExecuteAttachFile(control, isInspector);
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Action btnAttachFile_Action failed.");
        string exceptionText = ExceptionHelper.GetFormattedMessage(ex);
        Log.Debug($"Full error message (include inner messages): {exceptionText}");

        // A ClientApiException with the unspecified-error code is shown under the
        // mail-size-exceeded title, any other ClientApiException shows its full formatted message,
        // and other exceptions get the generic error text.
        ClientApiException clientApiException = ex as ClientApiException;
        if (clientApiException != null)
        {
          // Error code UnspecifiedErrorHResult means double quota exceed for attachment upload
          if (clientApiException.ErrorCode == UnspecifiedErrorHResult)
          {
            MessageBox.Show(exceptionText, Strings.BaseView_DefaultError_MailSizeExceeded_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          else
          {
            MessageBox.Show(exceptionText, Strings.BaseView_DefaultError_Description, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
        else
        {
          MessageBox.Show(Strings.BaseView_DefaultError_Description, Strings.BaseView_AttachLink_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Same window check as btnAttachFile_Action, but every failure caught here shows the same
    /// generic error.
    /// </summary>
    [UsedImplicitly]
    // ReSharper disable once InconsistentNaming
    public void btnUploadFiles_Action(IRibbonControl control)
    {
      try
      {
        Log.Info("Executing Action: btnUploadFiles_Action");
        Object activeWindow = explorers.Application.ActiveWindow();

        bool isInspector = activeWindow is Inspector;
        ExecuteUploadFile(control, isInspector);
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Action btnUploadFiles_Action failed.");
        string exceptionText = ExceptionHelper.GetFormattedMessage(ex);
        Log.Debug($"Full error message (include inner messages): {exceptionText}");
        MessageBox.Show(Strings.BaseView_DefaultError_Description, Strings.BaseView_AttachLink_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// The settings window opens at 680 by 440, which is also its minimum. Once the dialog call
    /// returns, PrepareSupportMail asks for a new mail to support to be opened.
    /// </summary>
    [UsedImplicitly]
    public void btnShowSettings_Action(IRibbonControl control)
    {
      try
      {
        Log.Info("Executing Action: btnShowSettings_Action");

        WindowsSettings windowsSettings = WpfHelpers.GetDefaultWindowSettings(BrandImages);
        windowsSettings.Height = windowsSettings.MinHeight = 440;
        windowsSettings.Width = windowsSettings.MinWidth = 680;
        windowsSettings.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

        var windowManager = IoC.Get<IWindowManager>();
        var settings = IoC.Get<SettingsViewModel>();
        windowManager.ShowDialogAsync(settings, null, windowsSettings.ToDictionary());

        if (settings.PrepareSupportMail)
        {
          CreateNewSupportMail(settings.PartnerSupportInfo);
        }
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Action btnShowSettings_Action failed. Exception: {0}.");
        string exceptionText = ExceptionHelper.GetFormattedMessage(ex);
        Log.Debug($"Full error message (include inner messages): {exceptionText}");
        MessageBox.Show(Strings.BaseView_DefaultError_Description, Strings.OutlookRibbon_btnShowSettings_Label, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    // ReSharper disable once InconsistentNaming
    public string btnAttachFile_GetLabel(IRibbonControl control)
    {
      // Label callbacks read Strings, which OnConnectionHandler assigns before setting
      // Initialized.
      return Strings.OutlookRibbon_btnAttachFile_Label;
    }

    // ReSharper disable once InconsistentNaming
    public string btnUploadFiles_GetLabel(IRibbonControl control)
    {
      return Strings.OutlookRibbon_btnUploadFiles_Label;
    }

    public string btnShowSettings_GetLabel(IRibbonControl control)
    {
      return Strings.OutlookRibbon_btnShowSettings_Label;
    }

    // ReSharper disable once InconsistentNaming
    public string grpCloudShare_GetLabel(IRibbonControl control)
    {
      // The ribbon group label is the brand's service product name.
      return Branding.ServiceProductName;
    }

    // ReSharper disable once InconsistentNaming
    public Bitmap grpCloudShare_GetImage(IRibbonControl control)
    {
      // The group and the attach button share one icon; WpfHelpers renders the brand icon into a
      // Bitmap for the ribbon.
      return WpfHelpers.ToBitmap(RibbonIcons.AttachLinkIcon, BrandImages);
    }

    // ReSharper disable once InconsistentNaming
    public Bitmap btnAttachFile_GetImage(IRibbonControl control)
    {
      return WpfHelpers.ToBitmap(RibbonIcons.AttachLinkIcon, BrandImages);
    }

    // ReSharper disable once InconsistentNaming
    public Bitmap btnUploadFiles_GetImage(IRibbonControl control)
    {
      return WpfHelpers.ToBitmap(RibbonIcons.UploadAndAttachLinkIcon, BrandImages);
    }

    public Bitmap btnShowSettings_GetImage(IRibbonControl control)
    {
      return WpfHelpers.ToBitmap(RibbonIcons.SettingsIcon, BrandImages);
    }

    #endregion

    /// <summary>
    /// Manifest resource names are matched case-insensitively and the first match is read whole as
    /// text; with no match the result is null, which GetCustomUI hands to Office as no ribbon.
    /// </summary>
    private static string GetResourceText(string resourceName)
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      string[] resourceNames = assembly.GetManifestResourceNames();
      foreach (string name in resourceNames)
      {
        if (string.Compare(resourceName, name, StringComparison.OrdinalIgnoreCase) == 0)
        {
          using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
          {
            return reader.ReadToEnd();
          }
        }
      }

      return null;
    }

    /// <summary>
    /// This is async void, so the ribbon action's try/catch never sees its exceptions: they are
    /// logged and shown here. The COM wrappers created from control.Context are released in the
    /// finally block.
    /// </summary>
    private async void ExecuteAttachFile(IRibbonControl control, bool isInspector)
    {
      Inspector inspector = null;
      Explorer explorer = null;
      MailItem mailItem = null;
      try
      {
        if (isInspector)
        {
          // control.Context is the window whose ribbon button was pressed, wrapped here as an
          // Inspector or an Explorer according to the caller's active-window check.
          inspector = new Inspector(null, control.Context);
        }
        else
        {
          explorer = new Explorer(null, control.Context);
        }

        NetOffice.WordApi.Document editor = null;
        if (inspector != null)
        {
          editor = inspector.GetWordEditorSafe();
          mailItem = inspector.CurrentItem as MailItem;
        }

        // In an explorer the editor and the mail come from the inline reply; with no inline reply
        // open the editor is null and the method returns below.
        if (explorer != null)
        {
          editor = explorer.ActiveInlineResponseWordEditor as NetOffice.WordApi.Document;
          mailItem = explorer.ActiveInlineResponse as MailItem;
        }

        if (editor == null)
        {
          Log.Warn("Failed to get WordEditor object from current inspector. Cannot insert links into e-mail message.");
          return;
        }

        WindowsSettings windowsSettings = WpfHelpers.GetDefaultWindowSettings(BrandImages);
        windowsSettings.Height = 560;
        windowsSettings.Width = 780;
        windowsSettings.MinHeight = 560;
        windowsSettings.MinWidth = 780;
        windowsSettings.ResizeMode = System.Windows.ResizeMode.CanResize;
        windowsSettings.SizeToContent = System.Windows.SizeToContent.Manual;

        var attachFileViewModel = IoC.Get<AttachFileViewModel>();
        var windowManager = IoC.Get<IWindowManager>();

        // A mail with attachments is saved first so Size reflects them, and that size is passed to
        // the dialog.
        if (mailItem != null && mailItem.Attachments.Count > 0)
        {
          mailItem.Save();
          attachFileViewModel.MailItemSize = mailItem.Size;
        }

        Log.Info("Showing interface for selecting a file for inserting public link.");
        bool? dialogResult = await windowManager.ShowDialogAsync(attachFileViewModel, null, windowsSettings.ToDictionary());
        if (dialogResult == true)
        {
          // The dialog returns either file content, which becomes a real attachment, or a link,
          // which is typed into the body at the caret.
          if (attachFileViewModel.FileContent != null)
          {
            InsertFileAttachment(attachFileViewModel.FileContent, attachFileViewModel.SelectedFileInfo, mailItem);
            return;
          }

          string fileLink = attachFileViewModel.FileLink;
          FileInfo fileInfo = attachFileViewModel.SelectedFileInfo;
          InsertFormattedPublicLinkToEmail(fileInfo, fileLink, editor);
          return;
        }

        Log.Trace("User closed Attach link dialog.");
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Attaching a file or its link failed.");
        MessageBox.Show(Strings.BaseView_DefaultError_Description, Strings.BaseView_AttachLink_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        if (inspector != null)
        {
          inspector.Dispose(false);
        }

        if (explorer != null)
        {
          explorer.Dispose(false);
        }
      }
    }

    /// <summary>
    /// Attaches a downloaded file under its own name. The stream is rewound to 0 because the dialog
    /// may already have read it, and it is written into a new random temp folder so the name cannot
    /// clash with other files. That folder is deleted in the finally block on every path, including
    /// the size-error return. The size error shows a message; any other error is rethrown to
    /// ExecuteAttachFile's catch.
    /// </summary>
    private void InsertFileAttachment(Stream stream, FileInfo fileInfo, MailItem mailItem)
    {
      if (mailItem == null)
      {
        Log.Trace("Failed to insert a file. MailItem was not presented in Inspector neither in Explorer!");
        return;
      }

      // The random name loses its extension, e.g. "abc12xyz.q1w" gives a folder named "abc12xyz"
      // under the temp path.
      string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
      Directory.CreateDirectory(tempFolder);
      try
      {
        string filePath = Path.Combine(tempFolder, fileInfo.Name);
        using (FileStream fileStream = File.Create(filePath))
        {
          stream.Position = 0;
          stream.CopyTo(fileStream);
        }

        // The new Outlook attachment is wrapped and recorded through the helper, so removing it
        // later reaches MailItem_AttachmentRemoveEvent's cleanup.
        var attachment = new UserPropertyAttachment(mailItem.Attachments.Add(filePath));
        var helper = new OutlookMailItemHelper(mailItem.ToInterface());
        helper.AddWorkplaceAttachment(attachment);
        Log.Info("The attachment have been added from Workplace.");
      }
      catch (Exception ex)
      {
        if (ex.HResult == -2147467259)
        {
          string message = Strings.BaseView_DefaultError_MailSizeExceeded_Description;
          Log.Trace("Showing error about attachment size Exceeded!");
          MessageBox.Show(message, Strings.BaseView_DefaultError_MailSizeExceeded_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }

        throw;
      }
      finally
      {
        if (Directory.Exists(tempFolder))
        {
          Directory.Delete(tempFolder, true);
        }
      }
    }

    /// <summary>
    /// Unlike ExecuteAttachFile, the destination dialog comes first and the Word editor is looked
    /// up only after the upload succeeds; the window opens at 780 by 540 and can shrink to 460 by
    /// 400.
    /// </summary>
    private async void ExecuteUploadFile(IRibbonControl control, bool isInspector)
    {
      Log.Info("Action: Upload and attach");
      Inspector inspector = null;
      Explorer explorer = null;
      try
      {
        if (isInspector)
        {
          inspector = new Inspector(null, control.Context);
        }
        else
        {
          explorer = new Explorer(null, control.Context);
        }

        WindowsSettings windowsSettings = WpfHelpers.GetDefaultWindowSettings(BrandImages);
        windowsSettings.Height = 540;
        windowsSettings.Width = 780;
        windowsSettings.MinHeight = 400;
        windowsSettings.MinWidth = 460;
        windowsSettings.ResizeMode = System.Windows.ResizeMode.CanResize;
        windowsSettings.SizeToContent = System.Windows.SizeToContent.Manual;

        var uploadViewModel = IoC.Get<UploadFileDestinationViewModel>();
        var windowManager = IoC.Get<IWindowManager>();

        Log.Info("Showing interface for selecting a folder to upload a file to.");
        bool? dialogResult = await windowManager.ShowDialogAsync(uploadViewModel, null, windowsSettings.ToDictionary());
        if (dialogResult == true)
        {
          FileInfo fileInfo = uploadViewModel.UploadedFileInfo;
          string fileLink = fileInfo.FileLink;

          NetOffice.WordApi.Document editor = null;
          if (inspector != null)
          {
            editor = inspector.GetWordEditorSafe();
          }

          if (explorer != null)
          {
            editor = explorer.ActiveInlineResponseWordEditor as NetOffice.WordApi.Document;
          }

          if (editor == null)
          {
            Log.Warn("Failed to get WordEditor object from current inspector. Cannot insert links into e-mail message.");
            return;
          }

          InsertFormattedPublicLinkToEmail(fileInfo, fileLink, editor);
          return;
        }

        Log.Trace("User did not select any folder to upload new file to.");
      }
      finally
      {
        if (inspector != null)
        {
          inspector.Dispose(false);
        }

        if (explorer != null)
        {
          explorer.Dispose(false);
        }
      }
    }

    /// <summary>
    /// Inserts only when the selection is a collapsed insertion point; with a range selected
    /// nothing is inserted. The file's icon resource is copied into a temp file because AddPicture
    /// takes a path; the picture goes in at the caret, the caret moves past it, a hyperlink showing
    /// the file name is added, the caret moves past that, and a line break follows. Three files
    /// therefore give three icon-and-link lines, and the temp icon file is deleted in finally.
    /// </summary>
    private void InsertFormattedPublicLinkToEmail([NotNull] FileInfo fileInfo, string fileLink, [NotNull] NetOffice.WordApi.Document document)
    {
      Log.Trace("Inserting public link for file: FileId={0}, PublicLink={1}.", fileInfo.FileId, fileLink);
      string fileName = fileInfo.Name;
      NetOffice.WordApi.Application wordApplication = document.Application;

      using (NetOffice.WordApi.Selection selection = wordApplication.Selection)
      {
        if (selection.Type == NetOffice.WordApi.Enums.WdSelectionType.wdSelectionIP)
        {
          string iconFilePath = Path.GetTempFileName();
          try
          {
            string iconResourceName = FileIconConverter.GetImageResourceName(fileInfo, FileIconSize.Small, FileIconState.Normal, BrandImages);
            using (Stream iconStream = BrandImages.GetResourceStream(iconResourceName))
            {
              using (FileStream iconFile = File.OpenWrite(iconFilePath))
              {
                iconStream.CopyTo(iconFile);
              }
            }

            NetOffice.WordApi.InlineShape icon = document.InlineShapes.AddPicture(iconFilePath, true, true, selection.Range);
            wordApplication.Selection.SetRange(icon.Range.End, icon.Range.End);
            NetOffice.WordApi.Hyperlink hyperlink = document.Hyperlinks.Add(wordApplication.Selection.Range, fileLink, null, null, fileName);
            wordApplication.Selection.SetRange(hyperlink.Range.End, hyperlink.Range.End);
            wordApplication.Selection.TypeText(VerticalTab);
          }
          finally
          {
            FileHelper.DeleteSilent(iconFilePath);
          }
        }
      }

      Log.Debug("Successfully inserted auto-uploaded attachment public link to e-mail.");
    }

    #region Outlook Event Handlers

    /// <summary>
    /// Closing any hooked explorer clears the cached project list.
    /// </summary>
    internal void ExplorerOnCloseEvent()
    {
      Log.Trace("Outlook.Explorer.CloseEvent handler.");

      var cache = IoC.Get<ProjectListCache>();
      cache.Clear();
    }

    /// <summary>
    /// A simpler variant: it types a plain hyperlink with the file name as text and a space after
    /// it, at a collapsed insertion point only, and returns with an error log when the inspector
    /// has no Word editor.
    /// </summary>
    private static void InsertPublicLinkToEmail(FileInfo fileInfo, string fileLink, NetOffice.OutlookApi.Inspector inspector)
    {
      string fileName = fileInfo.Name;
      Log.Debug("Inserting public link for file: FileId={0}, PublicLink={1}.", fileInfo.FileId, fileLink);

      NetOffice.WordApi.Document document = new NetOffice.WordApi.Document();
      NetOffice.WordApi.Document editor = inspector.GetWordEditorSafe();
      if (editor == null)
      {
        Log.Error("Failed to insert link into e-mail: WordEditor instance is null.");
        return;
      }

      NetOffice.WordApi.Selection selection = editor.Application.Selection;

      if (selection.Type == NetOffice.WordApi.Enums.WdSelectionType.wdSelectionIP)
      {
        editor.Hyperlinks.Add(selection.Range, fileLink, null, null, fileName);
        selection.TypeText(" ");
      }

      Log.Trace("Successfully inserted public link to file into e-mail.");
    }

    /// <summary>
    /// Hooks the three mail item events; MailItem_UnregisterEvents removes the same three, so the
    /// two must be changed together. The conversation index only correlates the log entries.
    /// </summary>
    internal void MailItem_RegisterEvents(MailItem mailItem)
    {
      Log.Trace("Outlook.MailItem_RegisterEvents for a mail with conversationId " + mailItem.ConversationIndexSafe() + ".");
      mailItem.SendEvent += MailItem_BeforeSendEvent;
      mailItem.CloseEvent += MailItem_CloseEvent;
      mailItem.AttachmentRemoveEvent += MailItem_AttachmentRemoveEvent;
    }

    internal void MailItem_UnregisterEvents(MailItem mailItem)
    {
      Log.Trace("Outlook.MailItem_UnregisterEvents for a mail with conversationId " + mailItem.ConversationIndexSafe() + ".");
      mailItem.SendEvent -= MailItem_BeforeSendEvent;
      mailItem.CloseEvent -= MailItem_CloseEvent;
      mailItem.AttachmentRemoveEvent -= MailItem_AttachmentRemoveEvent;
    }

    /// <summary>
    /// Only logs; it cannot stop the runtime from terminating when IsTerminating is true.
    /// </summary>
    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Log.Fatal("Unhandled exception in Outlook Plugin. This is bug in Outlook Plugin code. Common Language Runtime IsTerminating={0}, Exception: {1}", e.IsTerminating, e.ExceptionObject);
    }
    #endregion

    /// <summary>
    /// Starts from the current UI culture and replaces it with the culture for Outlook's UI LCID,
    /// e.g. 1033 gives en-US. An LCID that .NET does not know throws CultureNotFoundException,
    /// which is logged and leaves the current UI culture in place.
    /// </summary>
    private static CultureInfo GetCultureForPlugin(int languageId)
    {
      CultureInfo culture = CultureInfo.CurrentUICulture;
      Log.Trace("Current UI culture is {0}.", culture.Name);

      try
      {
        Log.Trace("Creating culture info based on LCID={0}.", languageId);
        culture = new CultureInfo(languageId);
        Log.Info("Outlook Plugin will use new UI culture {0}.", culture.Name);
      }
      catch (CultureNotFoundException ex)
      {
        Log.Error("Failed to create culture info from LCID={0}. Exception: {1}", languageId, ex);
      }

      return culture;
    }

    /// <summary>
    /// Called from the static constructor before Log exists, so problems go to Trace through
    /// LogTraceFallback. The version is stored before any early return. The NLog file is looked up
    /// next to the assembly, and a missing file leaves NLog unconfigured. ThrowConfigExceptions is
    /// set to false so NLog does not throw its configuration errors.
    /// </summary>
    private static void ConfigureLogging()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      PluginAssemblyVersion = assembly.GetName().Version.ToString();
      string assemblyPath = Path.GetDirectoryName(assembly.Location);

      if (assemblyPath == null)
      {
        LogTraceFallback("Failed to get assembly folder location for {0}.", assembly.FullName);
        return;
      }

      string logFilePath = Path.Combine(assemblyPath, Constants.NLogConfigFilename);

      if (File.Exists(logFilePath) == false)
      {
        LogTraceFallback("Logging configuration file '{0}' does not exists.", logFilePath);
        return;
      }

      LogTraceFallback("Configuring logging using file '{0}'.", logFilePath);
      LogManager.ThrowConfigExceptions = false;
      LogManager.Configuration = new XmlLoggingConfiguration(logFilePath);
      LogTraceFallback("Logging was configured with {0} target(s) and {1} rule(s).", LogManager.Configuration.AllTargets.Count, LogManager.Configuration.LoggingRules.Count);
    }

    /// <summary>
    /// Writes to System.Diagnostics.Trace under the plugin's trace category; args fill the
    /// message's numbered placeholders.
    /// </summary>
    private static void LogTraceFallback(string message, params object[] args)
    {
      System.Diagnostics.Trace.WriteLine(string.Format(message, args), Constants.OutlookPluginTraceCategoryName);
    }

    /// <summary>
    /// The login token exists only after RunBackgroundLogin ran, hence the null-conditional cancel;
    /// logging is shut down last.
    /// </summary>
    private void OnDisconnectionHandler(ext_DisconnectMode removeMode, ref Array custom)
    {
      Log.Trace("Outlook Plugin disconnected from Microsoft Outlook. DisconnectMode={0}", removeMode);

      this.backgroundLoginToken?.Cancel();
      TurnOffLogging();
    }

    /// <summary>
    /// Created in the constructor and set to null in OnConnectionHandler's finally block.
    /// </summary>
    private Stopwatch stopwatch;

    private void OnConnectionHandler(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
    {
      Log.Info("Outlook Plugin connected to Microsoft Outlook. ConnectMode={0}", connectMode);

      // The order matters: inspectors and explorers are hooked first, then branding, then the
      // bootstrapper, then the load check. Initialized is set only at the end of the try, so any
      // failure or denied load leaves the ribbon empty.
      Application outlookApp = new Application(null, application);
      // Quitting Outlook shuts down logging through ApplicationQuitHandler.
      outlookApp.QuitEvent += ApplicationQuitHandler;
      Log.Info("Microsoft Outlook version '{0}'", outlookApp.Version);

      Log.Trace("LOADING - initializing inspectors");
      // The Inspectors wrapper is kept in a field so its NewInspector subscription stays in place
      // for the life of the add-in; the same holds for explorers below.
      inspectors = new Inspectors(null, outlookApp.Inspectors.UnderlyingObject);
      inspectors.NewInspectorEvent += InspectorsOnNewInspectorEvent;
      Log.Trace(String.Format("LOADING - inspectors initialized: {0} ms since LOADING START", stopwatch.ElapsedMilliseconds));

      Log.Trace("LOADING - initializing explorers");
      explorers = new Explorers(null, outlookApp.Explorers.UnderlyingObject);
      explorers.NewExplorerEvent += ExplorersOnNewExplorerEvent;
      Log.Trace(String.Format("LOADING - explorers initialized: {0} ms since LOADING START", stopwatch.ElapsedMilliseconds));

      // An explorer already open at startup raises no NewExplorer event, so it is hooked here
      // directly.
      Explorer explorer = outlookApp.ActiveExplorer() as Explorer;
      if (explorer != null)
      {
        OutlookExplorerWrapper explorerWrapper = new OutlookExplorerWrapper(this, explorers, explorer);
        explorer.InlineResponseEvent += explorerWrapper.ExplorerOnInlineResponseEvent;
        explorer.CloseEvent += ExplorerOnCloseEvent;
      }

      // The LCID of Outlook's UI language picks the culture used for the localized strings and
      // stored in SharedData.
      var lcid = outlookApp.LanguageSettings.LanguageID(MsoAppLanguageID.msoLanguageIDUI);
      Log.Info("Microsoft Outlook Plugin is running using language LCID={0}.", lcid);
      CultureInfo culture = GetCultureForPlugin(lcid);

      // This assembly must be loaded before we initialize bootstrapper,
      // because types are inherited there within this assembly.
      Assembly assemblyForBranding = InitBrandingLibrary();
      // Returning here, before the try, leaves Initialized false and skips background login and
      // the resiliency check.
      if (assemblyForBranding == null)
      {
        Log.Error("No brand library provided. Ending plugin initialization.");
        return;
      }

      try
      {
        Log.Trace("LOADING - initializing Bootstrapper");

        bootstrapper = new AppBootstrapper(assemblyForBranding);
        bootstrapper.Initialize();

        // ReconfigureLogging needs the IoC container, so it can only run after the bootstrapper is
        // initialized.
        ReconfigureLogging();
        Branding = IoC.Get<IBranding>();
        RibbonIcons = IoC.Get<IBrandingRibbonIcons>();
        BrandImages = IoC.Get<IBrandingImages>();
        Log.Trace(String.Format("LOADING - Bootstrapper initialized: {0} ms since LOADING START", stopwatch.ElapsedMilliseconds));

        // The load check reads Branding, which is why it comes after the branding services are
        // resolved.
        if (!ShouldLoadPlugin_IdentifyByRunningAgent())
        {
          Log.Info("Plugin identified Load condition as SHOULD NOT BE LOADED, Loading canceled!");
          return;
        }

        Log.Trace(String.Format("LOADING - Loading condition checked: {0} ms since LOADING START", stopwatch.ElapsedMilliseconds));

        var sharedData = IoC.Get<SharedData>();
        sharedData.OutlookAppVersion = outlookApp.Version;
        // The client type sent to the service is derived from Outlook's version string.
        sharedData.ClientApiClientType = CalrofenClientApi.FormatClientType(sharedData.OutlookAppVersion);
        sharedData.ClientApiClientVersion = PluginAssemblyVersion;
        sharedData.UICultureInfo = culture;

        Strings = new LocalizedStrings(this.Branding);
        Strings.ResourceCulture = culture;

        var confStore = IoC.Get<OutlookPluginConfiguration>();
        confStore.MigratePreviousConfiguration();

        var credentialStore = IoC.Get<ICredentialStore>();
        // Stored credentials under the brand's product name and under one other fixed name are
        // deleted on every load.
        credentialStore.DeleteCredentials(Branding.ProductName);
        credentialStore.DeleteCredentials("Norroro Workplace Outlook Plugin");
        Initialized = true;
      }
      catch (Exception ex)
      {
        Log.Fatal(ex, "Failed to initialize Outlook Plugin.");
        return;
      }
      finally
      {
        // Runs on success, on failure and after the denied-load return, so total load time is
        // always logged.
        stopwatch.Stop();
        Log.Info(String.Format("LOADING - FINISHED - Total loading time: {0} ms", stopwatch.ElapsedMilliseconds));
        stopwatch = null;
      }
      // Reached only when the try block completed, which is also the only way Initialized became
      // true.
      DoResiliencyCheck();
      RunBackgroundLogin();
    }

    /// <summary>
    /// Maps the desktop agent's debug level onto NLog: 0 or less changes nothing, exactly 12300
    /// selects Trace, 1 selects Debug, and any other positive value selects Info, e.g. 5 gives
    /// Info. Only rules whose pattern is "*" are widened, enabling every level from the new one
    /// through Fatal; levels already enabled stay on. ReconfigExistingLoggers applies the change to
    /// loggers already created, such as Log.
    /// </summary>
    private void ReconfigureLogging()
    {
      if (LogManager.Configuration == null)
      {
        Log.Error("LogManager.Configuration is null. Will not change the logging levels.");
        return;
      }

      DesktopAgentConfigurationIntegration agentConfig = IoC.Get< DesktopAgentConfigurationIntegration >();
      LogLevel newLevel = LogLevel.Info;
      int agentLogLevel = agentConfig.GetAgentDebugLevel();
      Log.Info($"Desktop Agent debug level found: Debug={agentLogLevel}");

      if (agentLogLevel <= 0)
      {
        Log.Debug("Desktop Agent debug level is 0 or lower. Will not change logging levels.");
        return;
      }
      else if (agentLogLevel == 12300)
      {
        newLevel = LogLevel.Trace;
      }
      else if (agentLogLevel == 1)
      {
        newLevel = LogLevel.Debug;
      }

      Log.Info($"Will change logging level to {newLevel.Name}.");
      foreach (LoggingRule loggingRule in LogManager.Configuration.LoggingRules)
      {
        if (loggingRule.LoggerNamePattern == "*")
        {
          loggingRule.EnableLoggingForLevels(newLevel, LogLevel.Fatal);
        }
      }

      LogManager.ReconfigExistingLoggers();
      Log.Info("Logging levels reconfigured.");
    }

    /// <summary>
    /// The wrapper built over the new inspector subscribes to its close and, for a mail item, to
    /// the mail's send, close and attachment-remove events. The wrapper is then disposed with
    /// false, which in NetOffice releases it without releasing its event bindings.
    /// </summary>
    private void InspectorsOnNewInspectorEvent(_Inspector inspectorObject)
    {
      Log.Debug("Outlook.Inspectors.NewInspector handler. Caption={0}", inspectorObject.Caption);

      Inspector inspector = new Inspector(null, inspectorObject.UnderlyingObject);
      inspector.CloseEvent += InspectorOnCloseEvent;
      MailItem mailItem = inspector.CurrentItem as MailItem;
      if (mailItem != null)
      {
        Log.Debug("Outlook.Inspectors.NewInspector.CurrentItem is MailItem. Hooking up SendEvent and CloseEvent.");
        MailItem_RegisterEvents(mailItem);
      }

      inspector.Dispose(false);
    }

    /// <summary>
    /// Unregisters from the mail item of whichever inspector is active when the close event fires;
    /// with no active inspector it does nothing. The mail wrapper is disposed after its handlers
    /// are removed.
    /// </summary>
    private void InspectorOnCloseEvent()
    {
      Log.Debug("Outlook.Inspectors.InspectorOnCloseEvent handler.");
      var inspector = GlobalHelperModules.GlobalModule.ActiveInspector();

      if (inspector == null) return;

      MailItem mailItem = inspector.CurrentItem as MailItem;
      if (mailItem != null)
      {
        Log.Debug("Outlook.Inspectors.ActiveInspector.CurrentItem is MailItem. Unregistering SendEvent and CloseEvent.");
        MailItem_UnregisterEvents(mailItem);
        mailItem.Dispose();
      }

      Log.Debug("Outlook.Inspector.CloseEvent handler.");
    }

    /// <summary>
    /// The new explorer gets a wrapper for inline replies and the cache-clearing close handler
    /// before it is disposed with false; an object that does not cast to Explorer is only logged.
    /// </summary>
    private void ExplorersOnNewExplorerEvent(_Explorer explorerObject)
    {
      Log.Debug("Outlook.Explorers.NewExplorerEvent handler. Caption=" + explorerObject.Caption);

      var explorer = explorerObject as Explorer;

      if (explorer == null)
      {
        Log.Error("Failed to convert explorer object in event ExplorersOnNewExplorerEvent");
        return;
      }

      OutlookExplorerWrapper explorerWrapper = new OutlookExplorerWrapper(this, explorers, explorer);

      Log.Debug("Outlook.Explorer - hooking up CloseEvent and InlineResponseEvent.");
      explorer.CloseEvent += ExplorerOnCloseEvent;
      explorer.InlineResponseEvent += explorerWrapper.ExplorerOnInlineResponseEvent;
      explorer.Dispose(false);
    }
    #region NetOffice utility methods

    /// <summary>
    /// Outlook quitting shuts down logging, as disconnection does.
    /// </summary>
    private void ApplicationQuitHandler()
    {
      Log.Trace("Microsoft Outlook is exiting.");
      TurnOffLogging();
    }


    private void TurnOffLogging()
    {
      LogManager.Shutdown();
    }
    #endregion

    /// <summary>
    ///   Get instance of assembly used as brand library.
    ///   The plugin assembly itself is used.
    /// </summary>
    /// <returns>Assembly representing brand library. Null if it cannot be obtained.</returns>
    private Assembly InitBrandingLibrary()
    {
      // The add-in's own assembly serves as the brand library, so null is returned only when
      // reading it throws.
      try
      {
        Assembly assembly = this.GetType().Assembly;

        Log.Info("Brand library file loaded successfuly.");
        Log.Trace("Brand assembly location: {0}", assembly.Location);
        Log.Trace("Brand assembly full name: {0}", assembly.FullName);
        return assembly;
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Failed to load brand library. Exception:");
        return null;
      }
    }

    /// <summary>
    /// The token source is stored in a field so OnDisconnectionHandler can cancel the login. A
    /// token already cancelled before the task starts keeps the lambda from running, and every
    /// failure is logged rather than rethrown.
    /// </summary>
    private void RunBackgroundLogin()
    {
      backgroundLoginToken = new CancellationTokenSource();
      Task.Run(async () =>
      {
        try
        {
          LoginProviders providers = IoC.Get<LoginProviders>();
          Progress<string> progress = new Progress<string>();
          Log.Info("Trying to auto login in background.");
          // The progress reporter is passed to the login call but nothing here subscribes to its
          // reports.
          await providers.AutoLoginAsync(progress, backgroundLoginToken.Token);
        }
        catch (TaskCanceledException)
        {
          Log.Error("Autologin was cancelled.");
        }
        catch (Exception ex)
        {
          Log.Error(ex, "Failed autologin.");
        }
      }, backgroundLoginToken.Token);
    }

    /// <summary>
    ///   We need to ensure that outlook properly handles a plugin that may crash under some certain cases, and disable the
    ///   plugin when such situation is encountered.
    ///   This is done using a special registry key under HKCU, containing the plugin name and a DWORD value of '1'.
    /// </summary>
    private void DoResiliencyCheck()
    {
      // Runs on a thread pool thread so registry access does not delay loading. Under the current
      // user's Outlook resiliency DoNotDisableAddinList key, creating the key when it is absent, a
      // DWORD 1 is written for this add-in's entry only when no value exists, so an existing value
      // of any content is left as it is. The key is disposed on every path, and any error is
      // logged.
      Task.Run(() =>
      {
        try
        {
          IRegistry registry = IoC.Get<IRegistry>();
          String outlookResiliencyRegistryKey = "Software\\Microsoft\\Office\\16.0\\Outlook\\Resiliency\\DoNotDisableAddinList";
          String registryEntryKey = "Obvenia.OutlookPluginShim_CC";

          IRegistryKey key = null;
          Log.Info("RESILIENCY - checking registry key");
          try
          {
            key = registry.CurrentUser.OpenSubKey(outlookResiliencyRegistryKey, true);
            if (key == null)
            {
              Log.Trace("RESILIENCY - not found for current user, creating the record");
              key = registry.CurrentUser.CreateSubKey(outlookResiliencyRegistryKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryOptions.None);
              if (key != null)
              {
                key.SetValue(registryEntryKey, 1, RegistryValueKind.DWord);
                Log.Info("RESILIENCY - registry record for plugin was created!");
              }
            }
            else
            {
              if (key.GetValue(registryEntryKey) == null)
              {
                key.SetValue(registryEntryKey, 1, RegistryValueKind.DWord);
                Log.Info("RESILIENCY - registry record for plugin was created!");
              }
              else
              {
                Log.Trace("RESILIENCY - registry record for plugin exists");
              }
            }
          }
          finally
          {
            key?.Dispose();
          }
        }
        catch (Exception ex)
        {
          Log.Error(ex, "RESILIENCY - Failed to check the resiliency registry key");
        }
      });
    }

    private void CreateNewSupportMail(SupportInfo partnerSupportInfo)
    {
      // Application is the Outlook application object the add-in base class exposes; an item that
      // is not a MailItem ends the method.
      MailItem mailItem = Application.CreateItem(OlItemType.olMailItem) as MailItem;
      if (mailItem == null)
      {
        return;
      }

      mailItem.To = partnerSupportInfo.SupportPartnerEmail;
      if (!String.IsNullOrWhiteSpace(partnerSupportInfo.UserId))
      {
        // The user id is framed by dashed lines at the top of the body, e.g. UserId "42" gives
        // "------", "UserId:42", "------" and an empty line; Display(true) opens the mail as a
        // modal window.
        mailItem.Body = "------" + Environment.NewLine + "UserId:" + partnerSupportInfo.UserId +
          Environment.NewLine + "------" + Environment.NewLine + Environment.NewLine;
      }

      mailItem.Display(true);
    }

    /// <summary>
    /// Decides whether this copy of the plugin should run, based on where it was loaded from and
    /// which desktop agent the branding points to. If it returns false, Initialized stays false, so
    /// GetCustomUI supplies no ribbon and background login and the resiliency check never start.
    /// </summary>
    private bool ShouldLoadPlugin_IdentifyByRunningAgent()
    {
      Assembly currentAssembly = Assembly.GetExecutingAssembly();
      Log.Trace("--------------------------------");
      Log.Trace("Outlook Plugin is loaded from location : " + currentAssembly.Location);

      // A location that contains neither marker leaves isCC false, so it is treated like the
      // desktop location.
      bool isCC = false;

      if (currentAssembly.Location.ToLower().Contains("workplace2"))
      {
        isCC = true;
        Log.Trace("Identified CC/DWC plugin location ");
      }
      else if (currentAssembly.Location.ToLower().Contains("desktop"))
      {
        isCC = false;
        Log.Trace("Identified DA/DWP plugin location ");
      }

      // The branding's agent registry path decides which agent counts as running. With the VFS
      // agent, the CC location loads unless a DA agent is installed with an old plugin, and the DA
      // location is denied; with the DA agent, the CC location is denied and the DA location
      // loads.
      if ((this.Branding.DesktopAgentRegistryConfigurationPath.Contains("CloudConnect")))
      {
        Log.Trace("Identified VFS Agent existing / running");
        if (isCC)
        {
          Log.Trace("Outlook plugin trying to load from CC/DWC location and running agent is VFS agent => Loading is Allowed ");
          Log.Trace("--------------------------------");
          bool runsWithIntelligentPlugin;
          bool hasDAAgentInstalled = IsDAAgentInstalled(out runsWithIntelligentPlugin);
          if (hasDAAgentInstalled)
          {
            if (runsWithIntelligentPlugin)
            {
              Log.Trace("Identified DA agent installed with plugin supporting loading conditions => Loading is Allowed - DA plugin will not be loaded");
              Log.Trace("--------------------------------");
              return true;
            }
            Log.Trace(
              "Identified DA agent installed with old plugin not supporting loading conditions => Loading is Denied - DA plugin will be loaded, loading would cause duplicate plugins  ");
            Log.Trace("--------------------------------");
            return false;
          }
          return true;
        }
        Log.Trace("Outlook plugin trying to load from DA/DWP location and running agent is VFS agent => Loading is Denied - CC plugin should be loaded by VFS agent");
        Log.Trace("--------------------------------");
        return false;
      }
      else
      {
        Log.Trace("Identified DA Agent existing / running");
        if (isCC)
        {
          Log.Trace("Outlook plugin trying to load from CC/DWC location and running agent is DA/DWP agent => Loading is Denied - CC plugin will be loaded by VFS agent ");
          Log.Trace("--------------------------------");
          return false;
        }
        Log.Trace("Outlook plugin trying to load from DA/DWP location and running agent is DA/DWP agent => Loading is Allowed ");
        Log.Trace("--------------------------------");
        return true;
      }
    }

    private bool IsDAAgentInstalled(out bool runsWithIntelligentPlugin)
    {
      runsWithIntelligentPlugin = false;

      bool isDAInstalled = false;
      Log.Trace("--------------------------------");
      Log.Trace("Checking if DA agent is installed");
      try
      {
        String DAAgentregistryKey = @"Software\Obvenia\Common\Workplace\ShellConfig\DA";

        using (RegistryKey DAAgentkey = Registry.CurrentUser.OpenSubKey(DAAgentregistryKey))
        {
          if (DAAgentkey != null)
          {
            var DAAgentValue = (string)DAAgentkey.GetValue("AgentPath");
            if (DAAgentValue != null)
            {
              string DAAgentFileName = Path.GetFileNameWithoutExtension(DAAgentValue);

              string DAAgentInstallLocation = Path.GetDirectoryName(DAAgentValue);
              if (Directory.Exists(DAAgentInstallLocation))
              {
                Log.Trace("DA Agent install location exists -> agent is installed");
                isDAInstalled = true;

                Log.Trace("Checking version of plugins... ");
                // A missing DLL or a non-numeric version throws into the catch after isDAInstalled
                // is already true and runsWithIntelligentPlugin is still false, so the caller
                // denies the load from the CC location.
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(DAAgentInstallLocation, "Outlook Plugin") + "\\OutlookPlugin.dll");
                if (fileVersion != null)
                {
                  Log.Trace("Checking version of plugins - Retrieved metadata of the plugin ");
                  if (int.Parse(fileVersion.FileVersion.Replace(".", "")) >= Constants.FirstVersionOfPluginWithLoadingCondition)
                  {
                    runsWithIntelligentPlugin = true;
                    Log.Trace("Checking version of DA plugins - Plugin version " + fileVersion.FileVersion + " - with loading condition ");
                  }
                  else
                  {
                    runsWithIntelligentPlugin = false;
                    Log.Trace("Checking version of DA plugins - Old plugin version " + fileVersion.FileVersion + " - no loading condition ");
                  }
                }
              }
              else
              {
                Log.Trace("The install location for DA Agent does not exist -> DA Agent is not installed ");
                isDAInstalled = false;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Failed to check the DA agent's plugin version.");
      }

      // A missing key or value, a missing folder, or an exception before the folder check all
      // return false, which lets the caller allow the CC location.
      return isDAInstalled;
    }
  }
}
