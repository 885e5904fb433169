using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Base widget group class.
    /// </summary>
    public abstract class WidgetGroupBase : Widget, IWidgetGroup
    {
        #region Variables
        /// <summary>
        /// Children widgets.
        /// </summary>
        private readonly ICollection<IWidget> _children;

        /// <summary>
        /// Children widgets (read-only).
        /// </summary>
        private readonly IReadOnlyCollection<IWidget> _readOnlyChildren;

        /// <summary>
        /// Number of widgets referencing this.
        /// </summary>
        private int _openCount;
        #endregion // Variables

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        protected WidgetGroupBase(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
            // The concrete collection is observable, so the read-only wrapper below passes add and
            // remove notifications on to the UI.
            _children = new ObservableCollection<IWidget>();
            // The cast holds only because the field was just assigned an ObservableCollection;
            // replacing that type breaks this line.
            _readOnlyChildren = new ReadOnlyObservableCollection<IWidget>((ObservableCollection<IWidget>)_children);
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Children.
        /// </summary>
        public IReadOnlyCollection<IWidget> Children
        {
            get { return _readOnlyChildren; }
        }

        /// <summary>
        /// Open widget reference count.
        /// </summary>
        public int OpenCount
        {
            get { return _openCount; }
            protected set
            {
                // A value set while an incoming message is being processed is not echoed back to
                // the game.
                if (SetProperty(ref _openCount, value) && !ProcessingMessage)
                    SendChangedMessage();
            }
        }
        #endregion // Properties

        #region Public Methods
        /// <summary>
        /// Adds a child widget to the group.
        /// </summary>
        /// <param name="widget">Widget to add to the group.</param>
        public virtual void AddChild(IWidget widget)
        {
            _children.Add(widget);
        }

        /// <summary>
        /// Remove a child from the group.
        /// </summary>
        /// <param name="widget">Widget to remove from the group.</param>
        public virtual void RemoveChild(IWidget widget)
        {
            _children.Remove(widget);
        }

        /// <summary>
        /// The count goes up on this group and on every ancestor, so a parent's count includes its
        /// open descendants.
        /// </summary>
        public virtual void AddOpenReference()
        {
            OpenCount++;
            if (Parent != null)
                Parent.AddOpenReference();
        }

        /// <summary>
        /// This must be paired with AddOpenReference; the count is not clamped and can drop below
        /// zero.
        /// </summary>
        public virtual void RemoveOpenReference()
        {
            OpenCount--;
            if (Parent != null)
                Parent.RemoveOpenReference();
        }

        /// <summary>
        /// Process a change message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        protected override void ProcessMessageCore(RemotePacketEventArgs e)
        {
            switch ((BankCommand)e.Packet.Command)
            {
                case BankCommand.PacketChanged:
                    // The 16-bit form is widened to int, so counts above short range come only
                    // through the Int32 command.
                    OpenCount = e.Packet.ReadInt16();
                    break;
                case BankCommand.PacketChangedInt32:
                    OpenCount = e.Packet.ReadInt32();
                    break;
                default:
                    base.ProcessMessageCore(e);
                    break;
            }
        }

        /// <summary>
        /// Process a create message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        public override bool ProcessCreateMessage(RemotePacketEventArgs e)
        {
            if (!base.ProcessCreateMessage(e))
                return false;

            // The field is set directly, so no change message is sent back during creation.
            _openCount = e.Packet.ReadInt32();
            return true;
        }

        /// <summary>
        /// Destroys this widget.
        /// </summary>
        public override void Destroy()
        {
            // The loop walks a copy because destroying a child may remove it from Children while
            // the loop runs.
            foreach ( IWidget widget in Children.ToArray() )
            {
                widget.Destroy();
            }
            base.Destroy();
        }
        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// Sends a changed message to the game.
        /// </summary>
        private void SendChangedMessage()
        {
            // The count goes out twice, first truncated to 16 bits and then as a full Int32,
            // matching the two commands read in ProcessMessageCore.
            RemotePacketBuilder packetBuilder = new RemotePacketBuilder((ushort)BankCommand.PacketChanged, Guid.ToInteger(), Id);
            packetBuilder.Write((short)_openCount);
            Dispatcher.SendPacketAsync(packetBuilder.ToRemotePacket());
            packetBuilder = new RemotePacketBuilder((ushort)BankCommand.PacketChangedInt32, Guid.ToInteger(), Id);
            packetBuilder.Write(_openCount);
            Dispatcher.SendPacketAsync(packetBuilder.ToRemotePacket());
        }
        #endregion // Private Methods
    }
}
