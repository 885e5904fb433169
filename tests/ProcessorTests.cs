using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using LORVIVIO.Base.Logging;
using LORVIVIO.Rag.Core;
using LORVIVIO.Rag.Processor;
using BankPacketProcessor = LORVIVIO.Rag.Processor.BankPacketProcessor;
using LORVIVIO.Rag.Widgets;
using Xunit;
using OlderProcessor = LORVIVIO.Rag.Core.BankPacketProcessor;

namespace LORVIVIO.Tests
{
    public class ProcessorTests
    {
        [Fact]
        public async Task BankComesThroughANamedPipeAndAnEditGoesBack()
        {
            string name = "rag_test_" + Guid.NewGuid().ToString("N");
            using (NamedPipeServerStream game = new NamedPipeServerStream(name, PipeDirection.InOut, 1))
            {
                Task connected = game.WaitForConnectionAsync();
                using (NamedPipe pipe = new NamedPipe(name, 5000))
                {
                    await connected;
                    RemotePacketBuilder slider = Harness.Create("slfl", 2, 1, "Speed");
                    foreach (float value in new[] { 1f, 0f, 10f, 0.5f })
                        slider.Write(value);
                    RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "slfl", 2);
                    change.Write(2.5f);
                    byte[] data = Harness.Compressed(Harness.Group(1, 0, "Bank"), slider).Concat(Harness.Compressed(change)).ToArray();
                    game.Write(data, 0, data.Length);

                    BankPacketProcessor processor = new BankPacketProcessor(pipe, new TextWriterLog(new System.IO.StringWriter()));
                    List<string> created = new List<string>(), added = new List<string>();
                    processor.WidgetCreated += (s, e) => created.Add(e.Widget.Path);
                    processor.WidgetAdded += (s, w) => added.Add(w.Path);
                    DateTime deadline = DateTime.Now.AddSeconds(5);
                    WidgetSliderFloat speed = null;
                    while ((speed == null || speed.Value != 2.5f) && DateTime.Now < deadline)
                    {
                        processor.Update();
                        processor.Process();
                        speed = processor.GetWidgetByPath("Bank\\Speed") as WidgetSliderFloat;
                    }

                    Assert.Equal(new[] { "Bank", "Bank\\Speed" }, created);
                    Assert.Equal(created, added);
                    Assert.Equal(2.5f, speed.Value);
                    Assert.Same(processor.GetWidgetById(1), speed.Parent);

                    speed.Value = 7f;
                    byte[] sent = new byte[16];
                    Task<int> read = game.ReadAsync(sent, 0, sent.Length);
                    Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
                    RemotePacket packet = new RemotePacket(sent, 0);
                    Assert.Equal((ushort)BankCommand.PacketChanged, packet.Command);
                    Assert.Equal(2u, packet.Id);
                    Assert.Equal(7f, packet.ReadFloat());
                }
            }
        }

        [Fact]
        public void CompressedPacketSplitOverTwoReadsIsCompletedByTheSecond()
        {
            Harness h = new Harness();
            byte[] first = Harness.Compressed(Harness.Group(1, 0, "Bank"));
            byte[] second = Harness.Compressed(Harness.Group(2, 1, "Group"));
            byte[] data = first.Concat(second).ToArray();
            int split = first.Length + 5;

            h.Pipe.Incoming.AddRange(data.Take(split));
            Assert.True(h.Processor.Update());
            Assert.True(h.Processor.Process());
            Assert.NotNull(h.Widget<WidgetGroup>("Bank"));
            Assert.Null(h.Widget<WidgetGroup>("Bank\\Group"));

            h.Pipe.Incoming.AddRange(data.Skip(split));
            h.Processor.Update();
            Assert.True(h.Processor.Process());
            Assert.NotNull(h.Widget<WidgetGroup>("Bank\\Group"));
            Assert.False(h.Processor.Process());
        }

        [Fact]
        public void DestroyTakesTheGroupsChildrenAndUntracksThem()
        {
            Harness h = new Harness();
            RemotePacketBuilder viewer = Harness.Create("imgv", 3, 2, "Preview");
            h.Receive(Harness.Group(1, 0, "Bank"), Harness.Group(2, 1, "Group"), viewer);
            List<string> removed = new List<string>();
            h.Processor.WidgetRemoved += (s, w) => removed.Add(w.Path);

            h.Receive(Harness.Message(BankCommand.Destroy, "grup", 2));

            Assert.Equal(new[] { "Bank\\Group\\Preview", "Bank\\Group" }, removed);
            Assert.Empty(h.Widget<WidgetGroup>("Bank").Children);
            Assert.Null(h.Processor.GetWidgetById(3));
            Assert.Contains("A widget with ID 3 does not exist anymore.  It was previously associated with 'Bank\\Group\\Preview'.", h.Log.ToString());
            Assert.Null(h.Processor.GetWidgetByPath("Bank/Group"));
            Assert.Contains("Trying to get widget for path Bank\\Group, but it was already deactivated", h.Log.ToString());
        }

        [Fact]
        public void LookupsLogWhatIsWrongAndTakeEitherSlash()
        {
            Harness h = new Harness();
            h.Receive(Harness.Group(1, 0, "Bank"), Harness.Group(2, 1, "Group"));

            Assert.Null(h.Processor.GetWidgetById(0));
            Assert.Contains("Trying to get widget with the invalid id.", h.Log.ToString());
            Assert.Null(h.Processor.GetWidgetById(9));
            Assert.Contains("A widget with ID 9 does not exist.  It was never associated with a widget.", h.Log.ToString());
            Assert.Same(h.Processor.GetWidgetById(2), h.Processor.GetWidgetByPath("bank/group"));
            Assert.Same(h.Processor.GetWidgetById(2), h.Processor.GetWidgetByPath("Bank\\Group"));
        }

        [Fact]
        public void PacketLongerThanItsDataDropsTheRestOfThatCompressedPacketOnly()
        {
            Harness h = new Harness();
            RemotePacketBuilder tooLong = Harness.Group(2, 1, "Broken");
            byte[] bank = Harness.Group(1, 0, "Bank").ToRemotePacket().ToArray();
            byte[] broken = tooLong.ToRemotePacket().ToArray();
            broken[2] = 200;
            h.Pipe.Incoming.AddRange(LORVIVIO.Rag.Compression.CompressionFactory.Compress(bank.Concat(broken).ToArray()));
            h.Processor.Update();
            h.Processor.Process();

            Assert.NotNull(h.Widget<WidgetGroup>("Bank"));
            Assert.Null(h.Widget<WidgetGroup>("Bank\\Broken"));
            Assert.Contains("Invalid packet length 200 at offset 26", h.Log.ToString());

            h.Receive(Harness.Group(3, 1, "Later"));
            Assert.NotNull(h.Widget<WidgetGroup>("Bank\\Later"));
        }

        [Fact]
        public void MessagesThatCannotBeAppliedAreLogged()
        {
            Harness h = new Harness();
            h.Receive(Harness.Group(5, 42, "Orphan"), Harness.Message(BankCommand.PacketChanged, "grup", 8));
            Assert.Null(h.Widget<WidgetGroup>("Orphan"));
            Assert.Contains("The parent id 42 of 'Orphan' ('grup') names no group.", h.Log.ToString());
            Assert.Contains("Unable to retrieve widget for id 8.", h.Log.ToString());

            h.Receive(Harness.Group(1, 0, "Bank"), Harness.Message(BankCommand.PacketFloatCreate, "grup", 1));
            Assert.Contains("'Bank' ('grup') does not handle the 'PacketFloatCreate' command.", h.Log.ToString());
        }

        [Fact]
        public void DummyProcessorDrainsThePipe()
        {
            FakePipe pipe = new FakePipe();
            pipe.Incoming.AddRange(new byte[] { 1, 2, 3 });
            DummyPacketProcessor processor = new DummyPacketProcessor(pipe);
            Assert.True(processor.Process());
            Assert.False(pipe.HasData);
            Assert.False(processor.Process());
        }

        [Fact]
        public void OlderCoreProcessorCreatesChangesAndDestroys()
        {
            FakePipe pipe = new FakePipe();
            OlderProcessor processor = new OlderProcessor(pipe, new TextWriterLog(new System.IO.StringWriter()));
            List<IWidget> created = new List<IWidget>();
            processor.WidgetCreated += (s, e) => created.Add(e.Widget);
            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChangedInt32, "grup", 2);
            change.Write(3);
            pipe.Incoming.AddRange(Harness.Compressed(Harness.Group(1, 0, "Bank"), Harness.Group(2, 1, "Group"), change));
            pipe.Incoming.AddRange(Harness.Compressed(Harness.Message(BankCommand.Destroy, "grup", 1)));
            processor.Update();
            processor.Process();

            Assert.Equal(new[] { "Bank", "Bank\\Group" }, created.Select(w => w.Path));
            Assert.Equal(3, ((WidgetGroup)created[1]).OpenCount);
            Assert.Null(processor.GetWidgetById(2));
        }
    }
}
