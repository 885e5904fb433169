/*
 * Reads bytes from a named pipe, groups them into compression packets and turns each decoded
 * remote packet into a widget creation, destruction or message call. Update pulls the available
 * pipe bytes, puts any leftover bytes from the previous call in front of them and queues each
 * packet the compression factory returns. Process drains that queue, decompresses each packet and
 * walks the result one remote packet at a time. Live widgets are kept in two maps, by id and by
 * path, and a destroyed widget's id keeps its last path so later lookups can say why they failed.
 */
using LORVIVIO.Base.Logging;
using LORVIVIO.Rag.Compression;
using LORVIVIO.Rag.Core;
using LORVIVIO.Rag.Widgets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LORVIVIO.Rag.Processor
{
    public class BankPacketProcessor : IPacketProcessor, IWidgetResolver, IWidgetCollection
    {
        public event EventHandler<IWidget> WidgetAdded;

        public event EventHandler<IWidget> WidgetRemoved;

        public event EventHandler WidgetsCleared;

        /// <summary>
        /// A public delegate field rather than an event; OnWidgetCreated raises it before
        /// WidgetAdded.
        /// </summary>
        public WidgetEventHandler WidgetCreated;

        public const uint InvalidWidgetId = 0;

        public const string PacketProcessorCtx = "Packet Processor";

        public const string ResolverCtx = "Widget Resolver";

        #region Constructor

        public BankPacketProcessor(INamedPipe pipe, ILog log)
        {
            _pipe = pipe;
            _log = log;
            _widgetFactory = new WidgetFactory(log);
            _bankPacketDispatcher = new NamedPipePacketDispatcher(pipe);
        }

        #endregion // Constructor

        #region IWidgetResolver Implementation

        /// <summary>
        /// Returns null on every failure after logging it; the deleted map only chooses between the
        /// "no longer exists" and "never existed" messages.
        /// </summary>
        public IWidget GetWidgetById(uint widgetId)
        {
            IWidget retWidget = null;
            if (widgetId == InvalidWidgetId)
            {
                _log.ErrorCtx(ResolverCtx, "Trying to get widget with the invalid id.");
            }
            else if (!_remoteToLocal.TryGetValue(widgetId, out retWidget))
            {
                string previousPath;
                if (_deletedWidgets.TryGetValue(widgetId, out previousPath))
                {
                    _log.ErrorCtx(ResolverCtx, "A widget with ID {0} does not exist anymore.  It was previously associated with '{1}'.", widgetId, previousPath);
                }
                else
                {
                    _log.ErrorCtx(ResolverCtx, "A widget with ID {0} does not exist.  It was never associated with a widget.", widgetId);
                }
            }
            return retWidget;
        }

        /// <summary>
        /// Lookups ignore case, because the path map uses an ordinal ignore-case comparer.
        /// </summary>
        public IWidget GetWidgetByPath(String path)
        {
            IWidget retWidget = null;
            // Forward slashes become backslashes, so "a/b" and "a\b" find the same key; a null
            // path stays null and is caught by the empty check.
            path = path?.Replace("/", "\\");
            if (String.IsNullOrEmpty(path))
            {
                _log.ErrorCtx(ResolverCtx, "Trying to get widget with a blank/empty path");
            }
            else if (!_widgetByPathDictionary.TryGetValue(path, out retWidget))
            {
                if (_deletedWidgets.Values.Any(v => v != null && v.Equals(path, StringComparison.OrdinalIgnoreCase)))
                {
                    _log.ErrorCtx(ResolverCtx, "Trying to get widget for path " + path + ", but it was already deactivated");
                }
            }
            return retWidget;
        }

        #endregion // IWidgetResolver Implementation

        #region IPacketProcessor implementation

        /// <summary>
        /// Returns true once any compression packet was dequeued, even if its contents were cut
        /// short by a bad header or length.
        /// </summary>
        public bool Process()
        {
            bool workPerformed = false;
            CompressionPacket packet;
            while (_packetQueue.TryDequeue(out packet))
            {
                Byte[] uncompressedBuffer = packet.DecompressData();
                int bytesRead = 0;
                const int PreambleLength = RemotePacket.HeaderLength;
                // Each remote packet is a fixed header followed by Length body bytes. If a
                // packet's header plus body covers 12 bytes of a 20-byte buffer, bytesRead moves
                // to 12 and the next header is read there.
                while (bytesRead < uncompressedBuffer.Length)
                {
                    if (uncompressedBuffer.Length - bytesRead < PreambleLength)
                    {
                        _log.ErrorCtx(PacketProcessorCtx, "Incomplete packet header at offset {0} of {1} bytes.", bytesRead, uncompressedBuffer.Length);
                        // Breaking drops the rest of this buffer only; the outer loop goes on with
                        // the next queued packet.
                        break;
                    }
                    RemotePacket remotePacket = new RemotePacket(uncompressedBuffer, bytesRead);
                    // Summed as long so a large Length cannot wrap around; the first test rejects
                    // a sum that ends before the header does.
                    long packetEnd = (long)bytesRead + PreambleLength + remotePacket.Length;
                    if (packetEnd < (long)bytesRead + PreambleLength || packetEnd > uncompressedBuffer.Length)
                    {
                        _log.ErrorCtx(PacketProcessorCtx, "Invalid packet length {0} at offset {1} of {2} bytes.", remotePacket.Length, bytesRead, uncompressedBuffer.Length);
                        break;
                    }
                    bytesRead = (int)packetEnd;
                    ProcessRemotePacket(remotePacket);
                }
                workPerformed = true;
            }
            return workPerformed;
        }

        /// <summary>
        /// Overwrites any entry that already has the same id or path.
        /// </summary>
        public void TrackWidget(IWidget widget)
        {
            _remoteToLocal[widget.Id] = widget;
            _widgetByPathDictionary[widget.Path] = widget;
        }

        /// <summary>
        /// Returns true whenever the pipe reported data, whether or not a full compression packet
        /// was found.
        /// </summary>
        public bool Update()
        {
            bool readSomeData = false;
            if (_pipe.HasData)
            {
                Byte[] buffer = new Byte[_pipe.NumBytesAvailable];

                _pipe.ReadData(buffer, buffer.Length, false);

                Byte[] compressionBuffer = buffer;
                // Bytes the factory could not consume last time go first. For example, 10 leftover
                // bytes and 50 new ones make a 60-byte buffer; if Read consumes 45, the last 15
                // are kept for the next call.
                if (_partialReadBuffer != null)
                {
                    compressionBuffer = new Byte[_partialReadBuffer.Length + buffer.Length];
                    Array.ConstrainedCopy(_partialReadBuffer, 0, compressionBuffer, 0, _partialReadBuffer.Length);
                    Array.ConstrainedCopy(buffer, 0, compressionBuffer, _partialReadBuffer.Length, buffer.Length);
                }

                int amountRead;
                IEnumerable<CompressionPacket> compressionPackets = _compressionFactory.Read(compressionBuffer, out amountRead);
                foreach(CompressionPacket packet in compressionPackets)
                {
                    _packetQueue.Enqueue(packet);
                }

                // Nothing consumed means the whole combined buffer is kept, so it keeps growing
                // until a complete packet arrives.
                if (amountRead == 0)
                {
                    _partialReadBuffer = compressionBuffer;
                }
                else
                {
                    int remaining = compressionBuffer.Length - amountRead;
                    if (remaining == 0)
                    {
                        _partialReadBuffer = null;
                    }
                    else
                    {
                        _partialReadBuffer = new Byte[remaining];
                        Array.ConstrainedCopy(compressionBuffer, amountRead, _partialReadBuffer, 0, remaining);
                    }
                }
                readSomeData = true;
            }
            return readSomeData;
        }

        /// <summary>
        /// The path is stored before the maps are cleared so GetWidgetById and GetWidgetByPath can
        /// still report what the id or path used to be.
        /// </summary>
        public void WidgetDestroyed(IWidget widget)
        {
            _deletedWidgets[widget.Id] = widget.Path;
            _remoteToLocal.Remove(widget.Id);
            _widgetByPathDictionary.Remove(widget.Path);
            WidgetRemoved?.Invoke(this, widget);
        }

        #endregion // IPacketProcessor implementation

        #region Private Methods

        private void OnWidgetCreated(IWidget widget)
        {
            WidgetCreated?.Invoke(this, new WidgetEventArgs(widget));
            WidgetAdded?.Invoke(this, widget);
        }

        private void OnWidgetsCleared()
        {
            WidgetsCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The factory builds the widget from the packet's guid and id, then the widget reads its
        /// own creation data. It is attached to its parent and tracked only if it marks the event
        /// handled, yet the created events fire either way.
        /// </summary>
        private IWidget ProcessCreateMessage(RemotePacketEventArgs e)
        {
            IWidget remoteWidget = _widgetFactory.CreateWidget((WidgetGuid)e.Packet.Guid, e.Packet.Id, this, _bankPacketDispatcher);
            remoteWidget.ProcessCreateMessage(e);
            if (e.Handled)
            {
                if (remoteWidget.Parent != null)
                {
                    remoteWidget.Parent.AddChild(remoteWidget);
                }
                TrackWidget(remoteWidget);
            }
            OnWidgetCreated(remoteWidget);
            return remoteWidget;
        }

        /// <summary>
        /// The maps are not changed here; only WidgetDestroyed removes a widget from them.
        /// </summary>
        private void ProcessDestroyMessage(RemotePacketEventArgs e, IWidget widget)
        {
            widget.Destroy();
        }

        /// <summary>
        /// Create packets go to the factory; every other command needs an already tracked widget
        /// with the packet's id.
        /// </summary>
        private void ProcessRemotePacket(RemotePacket packet)
        {
            RemotePacketEventArgs e = new RemotePacketEventArgs(packet);
            IWidget affectedWidget = null;
            if (packet.Command == (Byte)BankCommand.Create)
            {
                affectedWidget = ProcessCreateMessage(e);
            }
            else
            {
                affectedWidget = GetWidgetById(packet.Id);
                if (affectedWidget == null)
                {
                    _log.ErrorCtx(PacketProcessorCtx, "Unable to retrieve widget for id {0}.", packet.Id);
                }
                else if (packet.Command == (Byte)BankCommand.Destroy)
                {
                    ProcessDestroyMessage(e, affectedWidget);
                }
                else
                {
                    affectedWidget.ProcessMessage(e);
                }
            }
            // Body bytes left unread by the handler are recorded as an error on the event args.
            if (!packet.WasAllDataRead())
            {
                string widgetPath = affectedWidget == null ? "<<unknown widget>>" : affectedWidget.Path;
                string guid = affectedWidget == null ? "<<unknown guid>>" : affectedWidget.Guid.ToString();
                e.AddErrorMessage("'{0}' message for '{1}' ('{2}') contained additional unread data.  Read offset: {3}, Header Length: {4}", 
                    (BankCommand)packet.Command, widgetPath, guid, e.Packet.ReadOffset, e.Packet.Length);
            }
            // Errors are logged only for unhandled packets, so a handled packet with unread data
            // logs nothing.
            if (!e.Handled)
            {
                foreach (String message in e.ErrorMessages)
                {
                    _log.ErrorCtx(PacketProcessorCtx, message);
                }
            }
        }

        #endregion // Private Methods

        #region Private Data Members

        /// <summary>
        /// Live widgets by id.
        /// </summary>
        private readonly IDictionary<uint, IWidget> _remoteToLocal = new Dictionary<uint, IWidget>();
        /// <summary>
        /// Live widgets by path, with the same ignore-case comparer as the deleted-path search.
        /// </summary>
        private readonly IDictionary<string, IWidget> _widgetByPathDictionary = new Dictionary<String, IWidget>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Destroyed ids mapped to their last path, kept for error messages only; it is never
        /// cleared here.
        /// </summary>
        private readonly IDictionary<uint, String> _deletedWidgets = new Dictionary<uint, string>();
        /// <summary>
        /// Filled by Update and drained by Process.
        /// </summary>
        private readonly ConcurrentQueue<CompressionPacket> _packetQueue = new ConcurrentQueue<CompressionPacket>();
        private readonly CompressionFactory _compressionFactory = new CompressionFactory();
        private readonly WidgetFactory _widgetFactory;
        private readonly IPacketDispatcher _bankPacketDispatcher;

        private ILog _log;
        /// <summary>
        /// Null when the last read consumed every byte; otherwise it holds the unconsumed tail.
        /// </summary>
        private byte[] _partialReadBuffer;
        private INamedPipe _pipe;

        #endregion // Private Data Members
    }
}
