using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Base widget class.
    /// </summary>
    public abstract class Widget : IWidget, INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// Resolver that finds the parent and is told when this widget is destroyed.
        /// </summary>
        private readonly IWidgetResolver _resolver;
        #endregion // Variables

        #region Constructors
        /// <summary>
        /// Default constructor; the GUID comes from the type's WidgetGuidAttribute.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        protected Widget(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
        {
            Id = id;
            _resolver = resolver;
            Dispatcher = dispatcher;
            foreach (WidgetGuidAttribute attribute in GetType().GetCustomAttributes(typeof(WidgetGuidAttribute), false))
            {
                Guid = attribute.Guid;
            }
        }
        #endregion // Constructors

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // Events

        #region Properties
        public uint Id { get; private set; }

        public WidgetGuid Guid { get; protected set; }

        /// <summary>
        /// The parent's path, a backslash and this widget's name; a bank's path is its name.
        /// </summary>
        public string Path { get; private set; }

        public IWidgetGroup Parent { get; private set; }

        /// <summary>
        /// Sends this widget's changes to the game.
        /// </summary>
        protected IPacketDispatcher Dispatcher { get; private set; }

        /// <summary>
        /// True while a message from the game is being applied, so that its values are not sent
        /// back.
        /// </summary>
        protected bool ProcessingMessage { get; private set; }
        #endregion // Properties

        #region Public Methods
        /// <summary>
        /// Reads the parent id (0 for a bank) and the name that start every create message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        public virtual bool ProcessCreateMessage(RemotePacketEventArgs e)
        {
            uint parentId = e.Packet.ReadUInt32();
            string name = e.Packet.ReadString();
            Path = name;
            if (parentId != 0)
            {
                Parent = _resolver.GetWidgetById(parentId) as IWidgetGroup;
                if (Parent == null)
                {
                    e.AddErrorMessage("The parent id {0} of '{1}' ('{2}') names no group.", parentId, name, Guid);
                    return false;
                }
                Path = Parent.Path + "\\" + name;
            }
            e.Handled = true;
            return true;
        }

        /// <summary>
        /// Applies a message from the game.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        public void ProcessMessage(RemotePacketEventArgs e)
        {
            e.Handled = true;
            ProcessingMessage = true;
            try
            {
                ProcessMessageCore(e);
            }
            finally
            {
                ProcessingMessage = false;
            }
        }

        /// <summary>
        /// Removes this widget from its parent and stops it being tracked.
        /// </summary>
        public virtual void Destroy()
        {
            if (Parent != null)
                Parent.RemoveChild(this);
            _resolver.WidgetDestroyed(this);
        }
        #endregion // Public Methods

        #region Protected Methods
        /// <summary>
        /// Marks a command that the widget does not know as unhandled.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        protected virtual void ProcessMessageCore(RemotePacketEventArgs e)
        {
            e.Handled = false;
            e.AddErrorMessage("'{0}' ('{1}') does not handle the '{2}' command.", Path, Guid, (BankCommand)e.Packet.Command);
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, EqualityComparer<T>.Default, propertyName);
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged; false when the value is equal already.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, IEqualityComparer<T> comparer, [CallerMemberName] string propertyName = null)
        {
            if (comparer.Equals(field, value))
                return false;
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // Protected Methods
    }
}
