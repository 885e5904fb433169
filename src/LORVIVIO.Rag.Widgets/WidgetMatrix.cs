/*
 * Mirrors a fixed-size grid of floats held by the game, sized by the subclass's NumRows and
 * NumColumns. ProcessCreateMessage fills the grid row by row, then reads its minimum, maximum and
 * step, and keeps that first grid as OriginalValue. Incoming changed packets replace the whole
 * grid through the Value setter. A local assignment to Value sends the full grid back in the same
 * row-major order, but grids set while a packet is being processed are not echoed.
 */
using System;
using LORVIVIO.Base;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Widget matrix class.
    /// </summary>
    public abstract class WidgetMatrix : Widget
    {
        #region Variables
        /// <summary>
        /// Value.
        /// </summary>
        private float[][] _value;

        /// <summary>
        /// Original value.
        /// </summary>
        private float[][] _originalValue;

        /// <summary>
        /// Minimum value.
        /// </summary>
        private float _minValue;

        /// <summary>
        /// Maximum value.
        /// </summary>
        private float _maxValue;

        /// <summary>
        /// Step.
        /// </summary>
        private float _step;
        #endregion // Variables

        #region Properties
        /// <summary>
        /// Number of rows.
        /// </summary>
        public abstract int NumRows
        {
            // The row and column counts size every grid and decide how many floats are read and
            // written. They must be available before ProcessCreateMessage runs and must match the
            // sender's layout.
            get;
        }

        /// <summary>
        /// Number of columns.
        /// </summary>
        public abstract int NumColumns
        {
            get;
        }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        protected WidgetMatrix(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Value.
        /// </summary>
        public float[][] Value
        {
            get { return _value; }
            set
            {
                // The structural comparer checks contents, so a different array holding the same
                // numbers raises no change and sends nothing. A real change is sent only outside
                // packet processing, so grids arriving from the game are not written back.
                if (SetProperty(ref _value, value, StructuralEqualityComparer<float[][]>.Default) && !ProcessingMessage)
                    SendChangedMessage();
            }
        }

        /// <summary>
        /// Original value.
        /// </summary>
        public float[][] OriginalValue
        {
            get { return _originalValue; }
        }

        /// <summary>
        /// Minimum value.
        /// </summary>
        public float MinValue
        {
            get { return _minValue; }
        }

        /// <summary>
        /// Maximum value.
        /// </summary>
        public float MaxValue
        {
            get { return _maxValue; }
        }

        /// <summary>
        /// Slider step.
        /// </summary>
        public float Step
        {
            get { return _step; }
        }
        #endregion // Properties

        #region Protected Methods
        /// <summary>
        /// Process a message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        protected override void ProcessMessageCore(RemotePacketEventArgs e)
        {
            switch ((BankCommand)e.Packet.Command)
            {
                case BankCommand.PacketChanged:
                    ProcessChangedMessage(e);
                    break;
                // These creation commands carry nothing this widget uses after creation. The
                // packet is read to its end and dropped here instead of being handed to the base
                // class.
                case BankCommand.PacketCreated:
                case BankCommand.PacketRowCreate:
                case BankCommand.PacketColumnCreate:
                case BankCommand.PacketStringCreate:
                case BankCommand.PacketFloatCreate:
                case BankCommand.PacketS8Create:
                case BankCommand.PacketU8Create:
                case BankCommand.PacketS16Create:
                case BankCommand.PacketU16Create:
                case BankCommand.PacketS32Create:
                case BankCommand.PacketU32Create:
                case BankCommand.PacketS64Create:
                case BankCommand.PacketU64Create:
                    e.Packet.ReadToEnd();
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

            // Reads NumRows × NumColumns floats in row-major order before the range values. For a
            // 2×3 matrix that is six floats: row 0, columns 0–2, then row 1.
            this._value = new float[this.NumRows][];
            for (int rowIndex = 0; rowIndex < NumRows; rowIndex++)
            {
                this._value[rowIndex] = new float[this.NumColumns];
                for (int columnIndex = 0; columnIndex < NumColumns; columnIndex++)
                {
                    this._value[rowIndex][columnIndex] = e.Packet.ReadFloat();
                }
            }
            // OriginalValue shares this array rather than a copy. It keeps the create-time values
            // because changed packets assign a new array instead of writing into this one.
            this._originalValue = this._value;
            // Minimum, maximum and step follow the grid in the packet, so they land in the right
            // place only when the grid size matches the sender's.
            this._minValue = e.Packet.ReadFloat();
            this._maxValue = e.Packet.ReadFloat();
            this._step = e.Packet.ReadFloat();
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
            // A fresh array is built on each change. The comparison in Value then sees the old and
            // new grids separately, and OriginalValue is left untouched.
            float[][] newvalue = new float[NumRows][];
            for (int rowIndex = 0; rowIndex < NumRows; rowIndex++)
            {
                newvalue[rowIndex] = new float[this.NumColumns];
                for (int columnIndex = 0; columnIndex < NumColumns; columnIndex++)
                {
                    newvalue[rowIndex][columnIndex] = e.Packet.ReadFloat();
                }
            }
            this.Value = newvalue;
        }

        /// <summary>
        /// Sends a changed message to the game.
        /// </summary>
        private void SendChangedMessage()
        {
            // Writes the grid row by row, in the same order ProcessCreateMessage and
            // ProcessChangedMessage read it, so a 2×3 grid goes out as six floats. This sender
            // uses SendPacket, where the other widgets here use SendPacketAsync.
            RemotePacketBuilder packetBuilder = new RemotePacketBuilder((ushort)BankCommand.PacketChanged, Guid.ToInteger(), Id);
            for (int rowIndex = 0; rowIndex < NumRows; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < NumColumns; columnIndex++)
                {
                    packetBuilder.Write(_value[rowIndex][columnIndex]);
                }
            }
            Dispatcher.SendPacket(packetBuilder.ToRemotePacket());
        }
        #endregion // Private Methods
    }
}
