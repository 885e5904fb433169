/*
 * Mirrors a single game value shown as text, whose data type is read once at creation and decides
 * how values cross the wire. Every changed packet starts with a header of substring length, offset
 * and countdown. Numeric and boolean values arrive whole and are turned into strings; strings
 * arrive in chunks that are appended until the countdown reaches zero, then published through
 * Text. Assigning Text locally sends it back: non-string values are parsed and sent in one packet,
 * while strings are split into chunks of at most 494 bytes over a zero-padded MaxLength buffer.
 */
using System;
using System.Linq;
using LORVIVIO.Rag.Core;
using System.Text;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Text widget class.
    /// </summary>
    [WidgetGuid('t', 'e', 'x', 't')]
    public class WidgetText : Widget
    {
        #region Types
        /// <summary>
        /// Text data type enum.
        /// </summary>
        public enum TextDataType
        {
            /// <summary>
            /// Boolean data type.
            /// </summary>
            Bool,

            /// <summary>
            /// Float data type.
            /// </summary>
            Float,

            /// <summary>
            /// Integer data type.
            /// </summary>
            Integer,

            /// <summary>
            /// Long data type.
            /// </summary>
            Long,

            /// <summary>
            /// String data type.
            /// </summary>
            String,

            /// <summary>
            /// Unsupported data type.
            /// </summary>
            Unsupported1,

            /// <summary>
            /// Unsupported data type.
            /// </summary>
            Unsupported2,

            /// <summary>
            /// Short data type.
            /// </summary>
            Short,

            /// <summary>
            /// Unsigned short data type.
            /// </summary>
            UnsignedShort,

            /// <summary>
            /// Unsigned integer data type.
            /// </summary>
            UnsignedInteger,

            /// <summary>
            /// Unsigned long data type.
            /// </summary>
            UnsignedLong,
        }
        #endregion // Types

        #region Variables
        /// <summary>
        /// Type. 
        /// </summary>
        private TextDataType _type;

        /// <summary>
        /// Text data.
        /// </summary>
        private string _text;

        /// <summary>
        /// Original text.
        /// </summary>
        private string _originalText;

        /// <summary>
        /// Flag indicating whether the original string has been set.
        /// </summary>
        private bool _originalStringSet;

        /// <summary>
        /// Partial text built from packets.
        /// </summary>
        private string _partialText;

        /// <summary>
        /// Maximum string length;
        /// </summary>
        private uint _maxStringLength;
        #endregion // Variables

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetText(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Type.
        /// </summary>
        public TextDataType Type
        {
            // Set only by ProcessCreateMessage. Unsupported1 and Unsupported2 have no case in the
            // read or send switch, so for them only the packet header is handled.
            get { return _type; }
        }

        /// <summary>
        /// Text data.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // A change made while a packet is being processed is not sent back, so text from
                // the game is not echoed. For non-string types the new text must parse as that
                // type.
                if (SetProperty(ref _text, value) && !ProcessingMessage)
                    SendChangedMessage();
            }
        }

        /// <summary>
        /// Original text.
        /// </summary>
        public string OriginalText
        {
            // Recorded from the first complete value to arrive and never replaced afterwards.
            get { return _originalText; }
        }

        /// <summary>
        /// Maximum string length.
        /// </summary>
        public uint MaxLength
        {
            // Read only when Type is String and zero otherwise. It sizes the outgoing buffer and
            // sets how many chunks are sent.
            get { return _maxStringLength; }
        }
        #endregion // Properties

        #region Protected Methods
        /// <summary>
        /// Process a message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        protected override void ProcessMessageCore(RemotePacketEventArgs e)
        {
            if (e.Packet.Command == (ushort)BankCommand.PacketChanged)
            {
                ProcessChangedMessage(e);
            }
            else
            {
                base.ProcessMessageCore(e);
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

            // The data type follows the base fields; the maximum length is present in the packet
            // only for strings, so it is read only in that case.
            _type = (TextDataType)e.Packet.ReadInt32();
            if (this._type == TextDataType.String)
            {
                this._maxStringLength = e.Packet.ReadUInt32();
            }
            return true;
        }
        #endregion // Protected Methods

        #region Private Methods
        /// <summary>
        /// Process a changed message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        private void ProcessChangedMessage(RemotePacketEventArgs e)
        {
            // The three header fields come in the order SendChangedMessage writes them. A
            // countdown of zero marks the last packet of a value.
            ushort substringLength = e.Packet.ReadUInt16();
            ushort offset = e.Packet.ReadUInt16();
            short packetCountDown = e.Packet.ReadInt16();

            // Offset zero starts a new value, clearing text left from an earlier or unfinished
            // sequence before chunks are appended.
            if (offset == 0)
                _partialText = "";

            switch (_type)
            {
                // Non-string types carry a whole value in one packet. It replaces the partial text
                // outright, formatted with ToString in the current culture.
                case (TextDataType.Bool):
                    _partialText = e.Packet.ReadBoolean().ToString();
                    break;
                case (TextDataType.Float):
                    _partialText = e.Packet.ReadFloat().ToString();
                    break;
                case (TextDataType.UnsignedShort):
                    _partialText = e.Packet.ReadUInt16().ToString();
                    break;
                case (TextDataType.Short):
                    _partialText = e.Packet.ReadInt16().ToString();
                    break;
                case (TextDataType.UnsignedInteger):
                    _partialText = e.Packet.ReadUInt32().ToString();
                    break;
                case (TextDataType.Integer):
                    _partialText = e.Packet.ReadInt32().ToString();
                    break;
                case (TextDataType.UnsignedLong):
                    _partialText = e.Packet.ReadUInt64().ToString();
                    break;
                case (TextDataType.Long):
                    _partialText = e.Packet.ReadInt64().ToString();
                    break;
                // Reads exactly substringLength bytes so the packet position stays aligned, then
                // keeps only the bytes before the first zero, since the sender pads with zeros. A
                // final 12-byte chunk holding "abc" and nine zeros appends "abc".
                case (TextDataType.String):
                    byte[] stringbytes = new byte[substringLength];

                    for (int portionIndex = 0; portionIndex < substringLength; portionIndex++)
                    {
                        stringbytes[portionIndex] = e.Packet.ReadByte();
                    }

                    // Encoding.Default is also used when sending, so text is encoded and decoded
                    // the same way on this side.
                    string textchunk = Encoding.Default.GetString(stringbytes.TakeWhile(item => item != '\0').ToArray());
                    _partialText += textchunk;
                    break;
            }

            // Only the last packet publishes. With a 1000-byte buffer the countdowns arrive as 2,
            // 1, 0, and Text is set once, after the third chunk is appended.
            if (packetCountDown == 0)
            {
                Text = _partialText;
                if (!_originalStringSet)
                {
                    _originalText = _partialText;
                    _originalStringSet = true;
                }
            }
        }

        /// <summary>
        /// Sends a changed message to the game.
        /// </summary>
        private void SendChangedMessage()
        {
            // Non-string values go in a single packet with length, offset and countdown all zero.
            // The reader takes this as a complete value starting a fresh sequence.
            if (_type != TextDataType.String)
            {
                RemotePacketBuilder VariablesTextPacketbuilder = new RemotePacketBuilder(
                    (ushort)BankCommand.PacketChanged, Guid.ToInteger(), Id);
                VariablesTextPacketbuilder.Write((ushort)0);
                VariablesTextPacketbuilder.Write((ushort)0);
                VariablesTextPacketbuilder.Write((short)0);

                switch (_type)
                {
                    case (TextDataType.Bool):
                        // Parsing mirrors the ToString formatting used on receipt, so text that
                        // came from the game parses back. Text that fails to parse or overflows
                        // the type throws before anything is sent.
                        VariablesTextPacketbuilder.Write(Boolean.Parse(Text));
                        break;
                    case (TextDataType.Float):
                        VariablesTextPacketbuilder.Write(float.Parse(Text));
                        break;
                    case (TextDataType.UnsignedShort):
                        VariablesTextPacketbuilder.Write(ushort.Parse(Text));
                        break;
                    case (TextDataType.Short):
                        VariablesTextPacketbuilder.Write(short.Parse(Text));
                        break;
                    case (TextDataType.UnsignedInteger):
                        VariablesTextPacketbuilder.Write(uint.Parse(Text));
                        break;
                    case (TextDataType.Integer):
                        VariablesTextPacketbuilder.Write(int.Parse(Text));
                        break;
                    case (TextDataType.UnsignedLong):
                        VariablesTextPacketbuilder.Write(ulong.Parse(Text));
                        break;
                    case (TextDataType.Long):
                        VariablesTextPacketbuilder.Write(long.Parse(Text));
                        break;
                }
                Dispatcher.SendPacketAsync(VariablesTextPacketbuilder.ToRemotePacket());
                return;
            }

            UInt16 offset = 0;
            // Splits the buffer into chunks of at most 494 bytes; for MaxLength 1000 that is
            // ceil(1000 / 494) = 3 packets. A MaxLength of zero sends no packets.
            short packetCount = (short)Math.Ceiling((decimal)this._maxStringLength
                        / 494);

            // The buffer is always MaxLength bytes and starts zero-filled, so the text is followed
            // by padding that the receiver trims. Text must be non-null and its encoded bytes must
            // fit, or GetBytes throws.
            byte[] textdata = new byte[(int)this._maxStringLength];
            Encoding.Default.GetBytes(this.Text, 0, this.Text.Length, textdata, 0);
            for(; packetCount > 0; packetCount--)
            {
                // Takes 494 bytes or whatever remains. With MaxLength 1000 the portions are 494,
                // 494 and 12, at offsets 0, 494 and 988.
                ushort portionLength = (ushort)((this._maxStringLength - offset) > 494
                    ? 494
                    : (short)(this._maxStringLength - offset));

                RemotePacketBuilder TextPacketbuilder = new RemotePacketBuilder(
                    (ushort)BankCommand.PacketChanged, Guid.ToInteger(), Id);
                TextPacketbuilder.Write(portionLength);
                TextPacketbuilder.Write(offset);
                // Sending packetCount - 1 makes the chunks count down to zero on the last one,
                // which is the packet ProcessChangedMessage waits for.
                TextPacketbuilder.Write((short)(packetCount - 1));

                for (int index = 0; index < portionLength; ++index)
                {
                    TextPacketbuilder.Write(textdata[offset + index]);
                }

                Dispatcher.SendPacketAsync(TextPacketbuilder.ToRemotePacket());
                offset += portionLength;
            }
        }
        #endregion // Private Methods
    }
}
