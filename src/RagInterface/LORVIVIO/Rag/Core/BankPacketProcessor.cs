using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Rag.Compression;
using LORVIVIO.Rag.Widgets;
using LORVIVIO.Base.Logging;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Updates and manages widgets using incoming packets.
    /// </summary>
    public class BankPacketProcessor : IPacketProcessor, IWidgetResolver
    {

        #region Public Fields
        /// <summary>
        /// Widget ids of zero are rejected by GetWidgetById before any lookup, so the remote side
        /// must never assign this id to a real widget.
        /// </summary>
        public const uint INVALID_WIDGET_ID = 0;
        public const string PACKET_PROCESSOR_CTX = "Packet Processor";
        public const string RESOLVER_CTX = "Widget Resolver";
        #endregion // Public Fields

        #region Private Fields
        /// <summary>
        /// Filled by Update and drained by Process; the concurrent queue lets those two run on
        /// different threads.
        /// </summary>
        private readonly ConcurrentQueue<CompressionPacket> _packetQueue = new ConcurrentQueue<CompressionPacket>();
        private readonly CompressionFactory _compressionFactory = new CompressionFactory();
        private readonly WidgetFactory _widgetFactory;
        private readonly IDictionary<uint, IWidget> _remoteToLocal = new Dictionary<uint, IWidget>();
        /// <summary>
        /// Keeps the last path of every destroyed id so later lookups can report what the id used
        /// to be. Entries are never removed, so this grows with every destroyed widget.
        /// </summary>
        private readonly IDictionary<uint, string> _deletedWidgets = new Dictionary<uint, string>();
        private readonly IPacketDispatcher _bankPacketDispatcher;
        private INamedPipe _pipe;
        private ILog _log;
        /// <summary>
        /// Holds bytes that did not yet form a complete packet. It is null when the previous read
        /// ended exactly on a packet boundary.
        /// </summary>
        private byte[] _partialReadBuffer;
        #endregion // Private Fields

        #region Events
        /// <summary>
        /// Raised for every widget built from a create message, whether or not the widget handled
        /// that message.
        /// </summary>
        public WidgetEventHandler WidgetCreated;
        #endregion // Events

        public BankPacketProcessor(INamedPipe pipe, ILog log)
        {
            _pipe = pipe;
            _log = log;
            _widgetFactory = new WidgetFactory(log);
            _bankPacketDispatcher = new NamedPipePacketDispatcher(pipe);
        }

        /// <summary>
        /// Reads all incoming data from the bank pipe and queues any
        /// completed packets for processing.
        /// </summary>
        /// <returns>
        /// True if packets were queued as a result of the update; otherwise, false.
        /// </returns>
        public bool Update()
        {
            if (_pipe.HasData)
            {
                // The buffer is sized from the bytes available now, so a single call never blocks
                // waiting for more data.
                byte[] tempBuffer = new byte[_pipe.NumBytesAvailable];
                _pipe.ReadData(tempBuffer, tempBuffer.Length, false);

                // Create a new buffer if required to hold partial data from last packet if any
                byte[] packetArrayBuffer = tempBuffer;
                // Leftover bytes from the previous call must come first, because they are the
                // start of the next packet. For example, 7 leftover bytes plus 100 new bytes gives
                // a 107-byte buffer with the leftovers at offset 0.
                if (_partialReadBuffer != null)
                {
                    packetArrayBuffer = new byte[_partialReadBuffer.Length + tempBuffer.Length];
                    Array.ConstrainedCopy(_partialReadBuffer, 0, packetArrayBuffer, 0, _partialReadBuffer.Length);
                    Array.ConstrainedCopy(tempBuffer, 0, packetArrayBuffer, _partialReadBuffer.Length, tempBuffer.Length);
                }

                int readOffset = 0;
                // readOffset is the index just past the last complete packet that was read.
                // Anything after it is an incomplete tail.
                foreach (CompressionPacket packet in _compressionFactory.Read(packetArrayBuffer, out readOffset))
                {
                    _packetQueue.Enqueue(packet);
                }

                // No new packets in buffer so need to save all the read data
                if (readOffset == 0)
                {
                    // Zero means no complete packet was found, so the whole combined buffer is
                    // kept and the next read is appended to it.
                    _partialReadBuffer = packetArrayBuffer;
                }
                else
                {
                    // For example, a 107-byte buffer with readOffset 90 keeps its final 17 bytes
                    // for the next call.
                    int remainingBytes = packetArrayBuffer.Length - readOffset;
                    if (remainingBytes == 0)
                    {
                        _partialReadBuffer = null;
                    }
                    else
                    {
                        // Save the remaining data to the partial read array
                        _partialReadBuffer = new byte[remainingBytes];
                        Array.ConstrainedCopy(packetArrayBuffer, readOffset, _partialReadBuffer, 0, remainingBytes);
                    }
                }

                // True means data was read, even if that data only extended the partial buffer and
                // no packet was queued.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attempt to convert all queued packets into widgets and update the
        /// relevant widgets.
        /// </summary>
        /// <returns>
        /// True if there was something to process; otherwise false.
        /// </returns>
        public bool Process()
        {
            CompressionPacket compressionPacket = null;
            bool wasWork = false;

            while (_packetQueue.TryDequeue(out compressionPacket))
            {
                // A single compressed packet can hold several remote packets placed back to back.
                byte[] decompressedPacketBytes = compressionPacket.DecompressData();
                int start = 0;

                while (start < decompressedPacketBytes.Length)
                {
                    RemotePacket remotePacket = new RemotePacket(decompressedPacketBytes, start);
                    // Each remote packet is a 12-byte header followed by Length bytes of payload.
                    // A packet with Length 8 at offset 0 moves the cursor to 20.
                    start = start + RemotePacket.HeaderLength + remotePacket.Length;

                    // Packets are applied in stream order, because a create must be processed
                    // before any later message that uses the same id.
                    ProcessRemotePacket(remotePacket);
                }
                wasWork = true;
            }

            return wasWork;
        }

        #region IWidgetResolver Methods
        /// <summary>
        /// Retrieves a widget by its bank specific uint Id.
        /// </summary>
        /// <remarks>
        /// This method uses the private collection of remote to local id
        /// to resolve the widget.
        /// </remarks>
        /// <param name="widgetId"></param>
        /// <returns></returns>
        public IWidget GetWidgetById(uint widgetId)
        {
            IWidget widget = null;
            // Id zero is logged and returns null without searching either dictionary.
            if (widgetId == INVALID_WIDGET_ID)
            {
                _log.ErrorCtx(RESOLVER_CTX, "Trying to get widget with the invalid id.");
                return widget;
            }

            // Tries to resolve the widget through its bank id.
            if (!_remoteToLocal.TryGetValue(widgetId, out widget))
            {
                string previousPath;
                if (_deletedWidgets.TryGetValue(widgetId, out previousPath))
                {
                    _log.ErrorCtx(RESOLVER_CTX, "A widget with ID {0} does not exist anymore.  It was previously associated with '{1}'.", widgetId, previousPath);
                }
                else
                {
                    _log.ErrorCtx(RESOLVER_CTX, "A widget with ID {0} does not exist.  It was never associated with a widget.", widgetId);
                }
            }

            return widget;
        }

        /// <summary>
        /// Track a newly created widget
        /// </summary>
        /// <param name="widget"></param>
        public void TrackWidget(IWidget widget)
        {
            // Assigning by index means a second widget with the same id replaces the first without
            // raising an error.
            _remoteToLocal[widget.Id] = widget;
        }

        /// <summary>
        /// Ensures that the widget is no longer tracked if the resolver
        /// controls the tracking.
        /// </summary>
        /// <param name="widget"></param>
        public void WidgetDestroyed(IWidget widget)
        {
            // The path is recorded before the live entry is removed, so that later lookups of this
            // id can still name the widget.
            _deletedWidgets[widget.Id] = widget.Path;
            _remoteToLocal.Remove(widget.Id);
        }
        #endregion // IWidgetResolver Methods

        #region Private Methods
        /// <summary>
        /// Updates a collection on widgets using the specified packet.
        /// </summary>
        /// <param name="packet"></param>
        private void ProcessRemotePacket(RemotePacket packet)
        {
            RemotePacketEventArgs args = new RemotePacketEventArgs(packet);
            IWidget widget = null;

            // Create messages are handled a little differently
            // as we don't have a widget to work with...obviously :)
            if (packet.Command == (int)BankCommand.Create)
            {
                // A create message has no existing widget to look up, so the widget is built from
                // the Guid and Id in the packet.
                widget = ProcessCreateMessage(args);
            }
            else
            {
                widget = GetWidgetById(packet.Id);
                if (widget == null)
                {
                    _log.ErrorCtx(PACKET_PROCESSOR_CTX, "Unable to retrieve widget for id {0}.", packet.Id);
                }
                else if (packet.Command == (int)BankCommand.Destroy)
                {
                    ProcessDestroyMessage(args, widget);
                }
                else
                {
                    widget.ProcessMessage(args);
                }
            }

            // This check runs after the handler has finished. Any payload bytes the handler did
            // not read are reported as an error.
            if (!packet.WasAllDataRead())
            {
                args.AddErrorMessage("'{0}' message for '{1}' ('{2}') contained additional unread data.  Read offset: {3}, Packet Size: {4}",
                    (BankCommand)packet.Command, widget != null ? widget.Path : "<<unknown widget>>", widget != null ? widget.Guid.ToString() : "<<unknown guid>>", args.Packet.ReadOffset, args.Packet.Length);
            }

            // Errors are only logged when no handler marked the message as handled. Errors from a
            // message that was handled are dropped.
            if (!args.Handled)
            {
                foreach (string error in args.ErrorMessages)
                {
                    _log.ErrorCtx(PACKET_PROCESSOR_CTX, error);
                }
            }
        }

        /// <summary>
        /// Retrieves the parent widget and asks the parent to create a new widget with the
        /// the packet.
        /// </summary>
        /// <remarks>
        /// The parent widget should stop processing if it does not handle the specified packet.
        /// </remarks>
        /// <param name="args"></param>
        /// <returns></returns>
        private IWidget ProcessCreateMessage(RemotePacketEventArgs args)
        {
            // The widget is constructed before it is known whether it accepts the create message.
            // This resolver and the pipe dispatcher are passed in, so the widget can look up other
            // widgets and send replies.
            IWidget newWidget = _widgetFactory.CreateWidget((WidgetGuid)args.Packet.Guid, args.Packet.Id, this, _bankPacketDispatcher);
            newWidget.ProcessCreateMessage(args);

            // The widget is only attached to its parent and tracked after it has handled the
            // create message. An unhandled widget is never tracked, so later messages for its id
            // will fail to resolve.
            if (args.Handled)
            {
                if (newWidget.Parent != null)
                {
                    newWidget.Parent.AddChild(newWidget);
                }

                TrackWidget(newWidget);
            }

            OnWidgetCreated(newWidget);
            return newWidget;
        }

        /// <summary>
        /// Destroy messages are always processed first by the widget.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="widget"></param>
        private void ProcessDestroyMessage(RemotePacketEventArgs args, IWidget widget)
        {
            // All destroy messages are handled by the widget itself and not passed
            // onto descendants by default.
            widget.Destroy();
        }
        #endregion // Private Methods

        #region Event Handling
        /// <summary>
        /// Raises the WidgetCreated event
        /// </summary>
        /// <param name="widget"></param>
        private void OnWidgetCreated(IWidget widget)
        {
            // The delegate is a public field, so it may be null when no one has subscribed.
            if (WidgetCreated != null)
            {
                WidgetCreated(this, new WidgetEventArgs(widget));
            }
        }
        #endregion // Event Handling
    }

} // LORVIVIO.Rag.Core namespace
