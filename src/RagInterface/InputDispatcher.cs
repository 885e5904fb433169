/*
 * Encodes keyboard and mouse input as fixed 20-byte binary records and sends them through a named
 * pipe in batches. The Queue methods only build a record and add it to a concurrent queue, so they
 * can be called while ProcessQueue runs on another thread. ProcessQueue drains whatever is queued
 * and hands it to the pipe as one write. Multi-byte values are stored low byte first, and bytes a
 * record leaves unset stay zero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LORVIVIO.Rag.Core;
using LORVIVIO.Base.Logging;
using LORVIVIO.Base.Extensions;
using LORVIVIO.Rag.Widgets;

namespace RagInterface
{

    public class InputDispatcher : IInputDispatcher
    {

        #region Private Fields
        private const int COMPONENTS_PER_PACKET = 5;
        private const int PACKET_SIZE = 20;
        private readonly ConcurrentQueue<byte[]> _dispatchQueue = new ConcurrentQueue<byte[]>();
        private INamedPipe _pipe;
        private ILog _log;
        #endregion // Private Fields

        public InputDispatcher(INamedPipe pipe, ILog log)
        {
            _pipe = pipe;
            _log = log;
        }

        /// <summary>
        /// Process any integer events in the queue and write it to the pipe.
        /// </summary>
        public bool ProcessQueue()
        {
            bool wasWork = false;
            if (_dispatchQueue.Any())
            {
                // Capacity is only an estimate from the current count; records added during the
                // drain simply grow the list.
                IList<byte> packetBytes = new List<byte>(_dispatchQueue.Count * PACKET_SIZE);
                byte[] bytes;
                // Dequeues until the queue is empty, so records enqueued while draining go out in
                // this same write.
                while (_dispatchQueue.TryDequeue(out bytes))
                {
                    packetBytes.AddRange(bytes);
                }

                _pipe.WriteData(packetBytes.ToArray(), packetBytes.Count);
                wasWork = true;
            }
            return wasWork;
        }

        /// <summary>
        /// Queues a new keyboard event
        /// </summary>
        public void QueueKeyboardEvent(KeyboardEvent evt, Key key)
        {
            // A new array is zero-filled, so the 8 bytes written here leave the last 12 as zeros.
            byte[] packet = new byte[PACKET_SIZE];

            int count = 0;
            FloatToInt converter;

            // Low byte first: an event value of 0x0102 is written as 02 01 00 00.
            converter.u = (uint)evt;
            packet[count++] = (byte)(converter.u);
            packet[count++] = (byte)(converter.u >> 8);
            packet[count++] = (byte)(converter.u >> 16);
            packet[count++] = (byte)(converter.u >> 24);

            // KeyInterop maps the WPF Key to its Win32 virtual-key code; for example, Key.A gives
            // 0x41.
            converter.u = (uint)KeyInterop.VirtualKeyFromKey(key);

            packet[count++] = (byte)(converter.u);
            packet[count++] = (byte)(converter.u >> 8);
            packet[count++] = (byte)(converter.u >> 16);
            packet[count++] = (byte)(converter.u >> 24);

            _dispatchQueue.Enqueue(packet);
        }

        /// <summary>
        /// Queues a new Mouse event
        /// </summary>
        public void QueueMouseEvent(MouseEvent evt, double x, double y, int wheelDelta, double width, double height)
        {
            byte[] packet = new byte[PACKET_SIZE];

            int count = 0;
            FloatToInt converter;

            converter.u = (uint)evt;
            packet[count++] = (byte)(converter.u);
            packet[count++] = (byte)(converter.u >> 8);
            packet[count++] = (byte)(converter.u >> 16);
            packet[count++] = (byte)(converter.u >> 24);

            converter.u = (uint)evt;
            packet[count++] = (byte)(converter.u);
            packet[count++] = (byte)(converter.u >> 8);
            packet[count++] = (byte)(converter.u >> 16);
            packet[count++] = (byte)(converter.u >> 24);

            // Position is sent as a fraction of the viewport, so x 400 in a width of 800 gives
            // 0.5f. A zero width gives infinity or NaN under float division.
            converter.f = (float)x / (float)width;
            packet[count++] = (byte)(converter.u);
            packet[count++] = (byte)(converter.u >> 8);
            packet[count++] = (byte)(converter.u >> 16);
            packet[count++] = (byte)(converter.u >> 24);

            converter.f = (float)y / (float)height;
            packet[count++] = (byte)(converter.u);
            packet[count++] = (byte)(converter.u >> 8);
            packet[count++] = (byte)(converter.u >> 16);
            packet[count++] = (byte)(converter.u >> 24);

            // The cast keeps the low 16 bits, so a delta of -120 becomes 0xFF88 and is written as
            // 88 FF. Read back as a signed 16-bit value, it is -120 again.
            ushort wheel = (ushort)wheelDelta;
            packet[count++] = (byte)(wheel);
            packet[count++] = (byte)(wheel >> 8);

            _dispatchQueue.Enqueue(packet);
        }
    } // InputDispatcher
} // RagInterface namespace
