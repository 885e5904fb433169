using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LORVIVIO.Base.Logging;
using LORVIVIO.Rag.Compression;
using LORVIVIO.Rag.Core;
using LORVIVIO.Rag.Processor;
using BankPacketProcessor = LORVIVIO.Rag.Processor.BankPacketProcessor;

namespace LORVIVIO.Tests
{
    /// <summary>
    /// An in-memory pipe: what the test adds is read by the processor, what is written is kept.
    /// </summary>
    public class FakePipe : INamedPipe
    {
        public readonly List<byte> Incoming = new List<byte>();
        public readonly List<byte[]> Writes = new List<byte[]>();

        public bool HasData { get { return Incoming.Count > 0; } }

        public int NumBytesAvailable { get { return Incoming.Count; } }

        public int ReadData(byte[] buffer, int count, bool block)
        {
            Incoming.CopyTo(0, buffer, 0, count);
            Incoming.RemoveRange(0, count);
            return count;
        }

        public void WriteData(byte[] buffer, int count)
        {
            lock (Writes)
            {
                Writes.Add(buffer.Take(count).ToArray());
                Monitor.PulseAll(Writes);
            }
        }

        /// <summary>
        /// Waits for the background sends, then gives each write as a packet.
        /// </summary>
        public List<RemotePacket> Sent(int count)
        {
            lock (Writes)
            {
                while (Writes.Count < count && Monitor.Wait(Writes, 5000))
                {
                }
                return Writes.Select(bytes => new RemotePacket(bytes, 0)).ToList();
            }
        }
    }

    /// <summary>
    /// The processor of LORVIVIO.Rag.Processor on a FakePipe, with its log kept in a string.
    /// </summary>
    public class Harness
    {
        public readonly FakePipe Pipe = new FakePipe();
        public readonly StringWriter Log = new StringWriter();
        public readonly BankPacketProcessor Processor;

        public Harness()
        {
            Processor = new BankPacketProcessor(Pipe, new TextWriterLog(Log));
        }

        public static uint Guid(string name)
        {
            return new WidgetGuid(name[0], name[1], name[2], name[3]).ToInteger();
        }

        public static RemotePacketBuilder Create(string guid, uint id, uint parentId, string name)
        {
            RemotePacketBuilder builder = new RemotePacketBuilder((ushort)BankCommand.Create, Guid(guid), id);
            builder.Write(parentId);
            builder.Write(name);
            return builder;
        }

        public static RemotePacketBuilder Group(uint id, uint parentId, string name)
        {
            RemotePacketBuilder builder = Create("grup", id, parentId, name);
            builder.Write(0);
            return builder;
        }

        public static RemotePacketBuilder Message(BankCommand command, string guid, uint id)
        {
            return new RemotePacketBuilder((ushort)command, Guid(guid), id);
        }

        public static byte[] Compressed(params RemotePacketBuilder[] builders)
        {
            return CompressionFactory.Compress(builders.SelectMany(b => b.ToRemotePacket().ToArray()).ToArray());
        }

        /// <summary>
        /// Sends the packets as one compressed packet and lets the processor take it.
        /// </summary>
        public void Receive(params RemotePacketBuilder[] builders)
        {
            Pipe.Incoming.AddRange(Compressed(builders));
            Processor.Update();
            Processor.Process();
        }

        public T Widget<T>(string path) where T : class
        {
            return Processor.GetWidgetByPath(path) as T;
        }
    }
}
