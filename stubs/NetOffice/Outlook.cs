// Stand-in for NetOffice.OutlookApi (the Outlook object model of the host program Outlook, which can't be had here):
// a plain in-memory Outlook with its windows (inspectors and explorers) and mail items with attachments and events.
// Objects are made by Outlook itself; the public (parentObject, underlyingObject) constructors make proxies of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.Tools;
using Document = NetOffice.WordApi.Document;

namespace NetOffice.OutlookApi.Enums
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5 }

    public enum OlUserPropertyType { olText = 1 }
}

namespace NetOffice.OutlookApi
{
    public delegate void Application_QuitEventHandler();
    public delegate void Inspectors_NewInspectorEventHandler(_Inspector inspector);
    public delegate void Explorers_NewExplorerEventHandler(_Explorer explorer);
    public delegate void Inspector_CloseEventHandler();
    public delegate void Explorer_CloseEventHandler();
    public delegate void Explorer_InlineResponseEventHandler(COMObject item);
    public delegate void MailItem_SendEventHandler(ref bool cancel);
    public delegate void MailItem_CloseEventHandler(ref bool cancel);
    public delegate void MailItem_AttachmentRemoveEventHandler(Attachment attachment);

    /// <summary>
    /// Outlook. Starting it opens its main explorer; the latest started instance is the running one
    /// (GlobalModule). Its windows are kept in activation order, the active one last.
    /// </summary>
    public class Application : COMObject
    {
        internal static Application Running;
        internal readonly List<Inspector> inspectors = new List<Inspector>();
        internal readonly List<Explorer> explorers = new List<Explorer>();
        private readonly List<COMObject> windows = new List<COMObject>();
        internal Inspectors_NewInspectorEventHandler newInspector;
        internal Explorers_NewExplorerEventHandler newExplorer;
        private Application_QuitEventHandler quit;

        public Application()
        {
            Running = this;
            OpenExplorer();
        }

        public Application(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private Application R => (Application)UnderlyingObject;

        public string Version => "16.0.0.0";

        public Inspectors Inspectors => new Inspectors(this, R);

        public Explorers Explorers => new Explorers(this, R);

        public LanguageSettings LanguageSettings => new LanguageSettings(this, R);

        public event Application_QuitEventHandler QuitEvent { add { R.quit += value; } remove { R.quit -= value; } }

        public _Explorer ActiveExplorer() => R.Top<Explorer>() is Explorer e ? new Explorer(this, e) : null;

        internal _Inspector ActiveInspector() => R.Top<Inspector>() is Inspector i ? new Inspector(this, i) : null;

        /// <summary>The active window: an Inspector or an Explorer.</summary>
        public object ActiveWindow()
        {
            var window = R.Top<COMObject>();
            return window is Inspector i ? new Inspector(this, i) : window is Explorer e ? (object)new Explorer(this, e) : null;
        }

        public object CreateItem(OlItemType itemType) => new MailItem(this, new MailItem(R));

        /// <summary>Raises QuitEvent; Outlook then no longer runs.</summary>
        public void Quit()
        {
            var app = R;
            app.quit?.Invoke();
            if (Running == app) Running = null;
        }

        private T Top<T>() where T : COMObject => windows.OfType<T>().LastOrDefault();

        internal void Activate(COMObject window)
        {
            windows.Remove(window);
            windows.Add(window);
        }

        internal void Close(COMObject window)
        {
            windows.Remove(window);
            inspectors.Remove(window as Inspector);
            explorers.Remove(window as Explorer);
        }

        internal Explorer OpenExplorer()
        {
            var explorer = new Explorer(this);
            explorers.Add(explorer);
            newExplorer?.Invoke(new Explorer(null, explorer));
            Activate(explorer);
            return explorer;
        }

        internal Inspector OpenInspector(MailItem item)
        {
            var inspector = new Inspector(item);
            inspectors.Add(inspector);
            newInspector?.Invoke(new Inspector(null, inspector));
            Activate(inspector);
            return inspector;
        }
    }

    public class Inspectors : COMCollection<Inspector>
    {
        public Inspectors(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private Application A => (Application)UnderlyingObject;

        internal override IList Roots => A.inspectors;

        internal override Inspector Wrap(object root) => new Inspector(this, root);

        public event Inspectors_NewInspectorEventHandler NewInspectorEvent { add { A.newInspector += value; } remove { A.newInspector -= value; } }
    }

    public class Explorers : COMCollection<Explorer>
    {
        public Explorers(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private Application A => (Application)UnderlyingObject;

        internal override IList Roots => A.explorers;

        internal override Explorer Wrap(object root) => new Explorer(this, root);

        public Application Application => new Application(this, A);

        public event Explorers_NewExplorerEventHandler NewExplorerEvent { add { A.newExplorer += value; } remove { A.newExplorer -= value; } }
    }

    /// <summary>A window showing one item, with the item's Word editor.</summary>
    public class _Inspector : COMObject
    {
        internal readonly MailItem item;
        internal Inspector_CloseEventHandler close;

        internal _Inspector(MailItem item) { this.item = item; }

        public _Inspector(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        internal _Inspector R => (_Inspector)UnderlyingObject;

        public object CurrentItem => new MailItem(this, R.item);

        public string Caption => (string.IsNullOrEmpty(R.item.subject) ? "Untitled" : R.item.subject) + " - Message";

        public object WordEditor => new Document(this, R.item.editor);

        /// <summary>The item's CloseEvent may cancel; else the inspector's CloseEvent is raised and the window goes.</summary>
        public void Close()
        {
            var inspector = R;
            var cancel = false;
            inspector.item.close?.Invoke(ref cancel);
            if (cancel) return;
            inspector.close?.Invoke();
            inspector.item.inspector = null;
            inspector.item.app.Close(inspector);
        }
    }

    public class Inspector : _Inspector
    {
        internal Inspector(MailItem item) : base(item) { }

        public Inspector(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        public event Inspector_CloseEventHandler CloseEvent { add { R.close += value; } remove { R.close -= value; } }
    }

    /// <summary>A folder window. No reply is written in its reading pane here, so it has no active inline response.</summary>
    public class _Explorer : COMObject
    {
        internal readonly Application app;
        internal Explorer_CloseEventHandler close;
        internal Explorer_InlineResponseEventHandler inlineResponse;

        internal _Explorer(Application app) { this.app = app; }

        public _Explorer(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        internal _Explorer R => (_Explorer)UnderlyingObject;

        public string Caption => "Inbox - Outlook";

        public object ActiveInlineResponse => null;

        public object ActiveInlineResponseWordEditor => null;

        public void Close()
        {
            var explorer = R;
            explorer.close?.Invoke();
            explorer.app.Close(explorer);
        }
    }

    public class Explorer : _Explorer
    {
        internal Explorer(Application app) : base(app) { }

        public Explorer(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        public event Explorer_CloseEventHandler CloseEvent { add { R.close += value; } remove { R.close -= value; } }

        public event Explorer_InlineResponseEventHandler InlineResponseEvent { add { R.inlineResponse += value; } remove { R.inlineResponse -= value; } }
    }

    /// <summary>A mail. Its body is the text of its Word editor (setting it puts the cursor at the start); Size is as of the last Save.</summary>
    public class MailItem : COMObject
    {
        internal readonly Application app;
        internal readonly Document editor;
        internal readonly List<Attachment> attachments = new List<Attachment>();
        internal readonly List<UserProperty> properties = new List<UserProperty>();
        internal readonly string conversationIndex;
        internal string subject = "", to;
        internal Inspector inspector;
        private int size;
        internal MailItem_SendEventHandler send;
        internal MailItem_CloseEventHandler close;
        internal MailItem_AttachmentRemoveEventHandler attachmentRemove;

        internal MailItem(Application app)
        {
            this.app = app;
            editor = new Document();
            // Reserved byte, 5 bytes of the creation time, 16 bytes of a GUID, as hex.
            conversationIndex = "01" + (DateTime.UtcNow.ToFileTimeUtc() >> 24).ToString("X10") + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public MailItem(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private MailItem R => (MailItem)UnderlyingObject;

        public string Subject { get => R.subject; set => R.subject = value; }

        public string To { get => R.to; set => R.to = value; }

        public string Body
        {
            get
            {
                var text = R.editor.text.ToString();
                return text.Substring(0, text.Length - 1).Replace("\x01", "").Replace("\r", "\r\n");
            }
            set
            {
                var document = R.editor;
                document.Edit(0, document.text.Length, (value ?? "").Replace("\r\n", "\r").Replace('\n', '\r'));
                document.selection.Start = document.selection.End = 0;
            }
        }

        public int Size => R.size;

        public string ConversationIndex => R.conversationIndex;

        public Attachments Attachments => new Attachments(this, R);

        public UserProperties UserProperties => new UserProperties(this, R);

        public event MailItem_SendEventHandler SendEvent { add { R.send += value; } remove { R.send -= value; } }

        public event MailItem_CloseEventHandler CloseEvent { add { R.close += value; } remove { R.close -= value; } }

        public event MailItem_AttachmentRemoveEventHandler AttachmentRemoveEvent { add { R.attachmentRemove += value; } remove { R.attachmentRemove -= value; } }

        public void Save()
        {
            var mail = R;
            mail.size = Encoding.UTF8.GetByteCount((mail.subject ?? "") + mail.to + Body) + mail.attachments.Sum(a => a.data.Length);
        }

        /// <summary>Opens the mail in an inspector (raises NewInspectorEvent), or activates its open one. This host
        /// has no message loop, so a modal display returns at once too.</summary>
        public void Display(object modal = null)
        {
            var mail = R;
            if (mail.inspector == null) mail.inspector = mail.app.OpenInspector(mail);
            else mail.app.Activate(mail.inspector);
        }

        /// <summary>Raises SendEvent; unless a handler cancels, the mail is sent and its inspector closes.</summary>
        public void Send()
        {
            var mail = R;
            var cancel = false;
            mail.send?.Invoke(ref cancel);
            if (cancel) return;
            mail.inspector?.Close();
        }
    }

    public class Attachments : COMCollection<Attachment>
    {
        /// <summary>Outlook's default limit of a mail's attachments (MaximumAttachmentSize, 20 MB).</summary>
        private const int MaximumSize = 20480 * 1024;

        public Attachments(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private MailItem M => (MailItem)UnderlyingObject;

        internal override IList Roots => M.attachments;

        internal override Attachment Wrap(object root) => new Attachment(this, root);

        /// <summary>Attaches a copy of the file at source. Fails with E_FAIL when the mail's limit would be exceeded.</summary>
        public Attachment Add(object source, OlAttachmentType type = OlAttachmentType.olByValue, int position = 0)
        {
            var mail = M;
            var path = (string)source;
            var data = File.ReadAllBytes(path);
            if (mail.attachments.Sum(a => a.data.Length) + data.Length > MaximumSize)
                throw new COMException("The attachment size exceeds the allowable limit.", unchecked((int)0x80004005));
            var attachment = new Attachment(mail, Path.GetFileName(path), data, type, position);
            mail.attachments.Add(attachment);
            return new Attachment(this, attachment);
        }
    }

    public class Attachment : COMObject
    {
        private readonly MailItem mail;
        private readonly string fileName;
        internal readonly byte[] data;
        private readonly OlAttachmentType type;
        private readonly int position;

        internal Attachment(MailItem mail, string fileName, byte[] data, OlAttachmentType type, int position)
        {
            this.mail = mail;
            this.fileName = fileName;
            this.data = data;
            this.type = type;
            this.position = position;
        }

        public Attachment(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private Attachment R => (Attachment)UnderlyingObject;

        public string FileName => R.fileName;

        /// <summary>1-based place in the mail's attachments; 0 once deleted.</summary>
        public int Index => R.mail.attachments.IndexOf(R) + 1;

        public int Position => R.position;

        public OlAttachmentType Type => R.type;

        public void SaveAsFile(string path) => File.WriteAllBytes(path, R.data);

        /// <summary>Removes the attachment from its mail and raises the mail's AttachmentRemoveEvent.</summary>
        public void Delete()
        {
            var attachment = R;
            attachment.mail.attachments.Remove(attachment);
            attachment.mail.attachmentRemove?.Invoke(new Attachment(null, attachment));
        }
    }

    /// <summary>Named values kept with a mail.</summary>
    public class UserProperties : COMCollection<UserProperty>
    {
        public UserProperties(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private MailItem M => (MailItem)UnderlyingObject;

        internal override IList Roots => M.properties;

        internal override UserProperty Wrap(object root) => new UserProperty(this, root);

        public UserProperty Add(string name, OlUserPropertyType type)
        {
            var property = new UserProperty(M, name);
            M.properties.Add(property);
            return new UserProperty(this, property);
        }

        /// <summary>The property of that name (case ignored), or null.</summary>
        public UserProperty Find(string name)
        {
            var property = M.properties.Find(p => string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase));
            return property == null ? null : new UserProperty(this, property);
        }
    }

    public class UserProperty : COMObject
    {
        private readonly MailItem mail;
        internal readonly string name;
        private object value = "";

        internal UserProperty(MailItem mail, string name)
        {
            this.mail = mail;
            this.name = name;
        }

        public UserProperty(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        private UserProperty R => (UserProperty)UnderlyingObject;

        public object Value { get => R.value; set => R.value = value; }

        public void Delete() => R.mail.properties.Remove(R);
    }
}

namespace NetOffice.OutlookApi.Tools
{
    /// <summary>
    /// Base of an Outlook add-in. The host calls IDTExtensibility2.OnConnection/OnDisconnection, which raise the
    /// add-in's OnConnection/OnDisconnection events, and asks GetCustomUI for the ribbon XML of each ribbon id.
    /// </summary>
    public class COMAddin : IDTExtensibility2
    {
        /// <summary>The host, from connection to disconnection.</summary>
        public Application Application { get; private set; }

        public event OnConnectionEventHandler OnConnection;

        public event OnDisconnectionEventHandler OnDisconnection;

        void IDTExtensibility2.OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            Application = new Application(null, application);
            OnConnection?.Invoke(application, connectMode, addInInst, ref custom);
        }

        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
        {
            OnDisconnection?.Invoke(removeMode, ref custom);
            Application?.Dispose();
            Application = null;
        }

        /// <summary>The ribbon XML for a ribbon id; none by default.</summary>
        public virtual string GetCustomUI(string ribbonId) => null;
    }
}

namespace GlobalHelperModules
{
    using NetOffice.OutlookApi;

    /// <summary>The active windows of the running Outlook (null when none runs or none is open).</summary>
    public static class GlobalModule
    {
        public static _Inspector ActiveInspector() => Application.Running == null ? null : new Application(null, Application.Running).ActiveInspector();

        public static _Explorer ActiveExplorer() => Application.Running == null ? null : new Application(null, Application.Running).ActiveExplorer();
    }
}
