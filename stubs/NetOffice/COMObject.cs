// Stand-in for NetOffice (the .NET wrappers of the Office, Outlook and Word object models of the host program Outlook,
// which can't be had here): the proxy base class, the collection base and the add-in tooling types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NetOffice
{
    /// <summary>
    /// A proxy of an object of the host. A proxy made over another proxy shares that proxy's object, so state and
    /// event handlers live in the object and every proxy of it sees them. Dispose releases the proxy (its
    /// UnderlyingObject becomes null), and with disposeChildInstances also the proxies it handed out.
    /// </summary>
    public class COMObject : IDisposable
    {
        private readonly COMObject parent;
        private readonly List<COMObject> children = new List<COMObject>();

        /// <summary>The object itself, made by the host: it is its own underlying object.</summary>
        protected COMObject() { UnderlyingObject = this; }

        public COMObject(COMObject parentObject, object underlyingObject)
        {
            parent = parentObject;
            UnderlyingObject = underlyingObject is COMObject proxy ? proxy.UnderlyingObject : underlyingObject;
            parent?.children.Add(this);
        }

        public object UnderlyingObject { get; private set; }

        public virtual void Dispose() => Dispose(true);

        public void Dispose(bool disposeChildInstances)
        {
            if (disposeChildInstances)
                foreach (var child in children.ToArray()) child.Dispose(true);
            children.Clear();
            parent?.children.Remove(this);
            UnderlyingObject = null;
        }
    }

    /// <summary>A collection of the host: 1-based indexer like COM, enumerable, proxies made on access.</summary>
    public abstract class COMCollection<T> : COMObject, IEnumerable<T>
    {
        internal COMCollection(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        internal abstract IList Roots { get; }

        internal virtual T Wrap(object root) => (T)root;

        public int Count => Roots.Count;

        public T this[int index] => Wrap(Roots[index - 1]);

        public IEnumerator<T> GetEnumerator() => Roots.Cast<object>().ToList().Select(Wrap).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace NetOffice.Tools
{
    public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1 }

    public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

    public delegate void OnConnectionEventHandler(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);

    public delegate void OnDisconnectionEventHandler(ext_DisconnectMode removeMode, ref Array custom);

    /// <summary>What the host calls on an add-in when it loads and unloads it.</summary>
    public interface IDTExtensibility2
    {
        void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom);
    }

    public enum RegistrySaveLocation { CurrentUser, LocalMachine }

    /// <summary>Name, description and LoadBehavior that registration writes for the add-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class COMAddinAttribute : Attribute
    {
        public COMAddinAttribute(string name, string description, int loadBehavior)
        {
            Name = name;
            Description = description;
            LoadBehavior = loadBehavior;
        }

        public string Name { get; }
        public string Description { get; }
        public int LoadBehavior { get; }
    }

    /// <summary>The registry hive the add-in asks to be registered in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegistryLocationAttribute : Attribute
    {
        public RegistryLocationAttribute(RegistrySaveLocation value) { Value = value; }

        public RegistrySaveLocation Value { get; }
    }
}
