using System.Linq;
using System.Text;
using LORVIVIO.Rag.Core;
using LORVIVIO.Rag.Widgets;
using Xunit;

namespace LORVIVIO.Tests
{
    public class WidgetTests
    {
        private static Harness Bank(params RemotePacketBuilder[] widgets)
        {
            Harness h = new Harness();
            h.Receive(new[] { Harness.Group(1, 0, "Bank") }.Concat(widgets).ToArray());
            return h;
        }

        [Fact]
        public void SliderTakesTheGamesValuesAndSendsTheToolsValue()
        {
            RemotePacketBuilder create = Harness.Create("sls3", 2, 1, "Count");
            foreach (int value in new[] { 5, -10, 10, 2 })
                create.Write(value);
            Harness h = Bank(create);
            WidgetSliderInt32 slider = h.Widget<WidgetSliderInt32>("Bank\\Count");
            Assert.Equal(new[] { 5, -10, 10, 2 }, new[] { slider.Value, slider.MinValue, slider.MaxValue, slider.Step });

            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "sls3", 2);
            change.Write(8);
            h.Receive(change);
            Assert.Equal(8, slider.Value);
            Assert.Equal(5, slider.OriginalValue);

            slider.Value = -3;
            RemotePacket sent = h.Pipe.Sent(1).Single();
            Assert.Equal(Harness.Guid("sls3"), sent.Guid);
            Assert.Equal(-3, sent.ReadInt32());
        }

        [Fact]
        public void ToggleTakesStateAndMaskAndSendsTheToolsState()
        {
            RemotePacketBuilder create = Harness.Create("tgfb", 2, 1, "Flags");
            create.Write(true);
            create.Write(0x80000000u);
            Harness h = Bank(create);
            WidgetToggleFixedBitSet toggle = h.Widget<WidgetToggleFixedBitSet>("Bank\\Flags");
            Assert.True(toggle.Toggled);

            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "tgfb", 2);
            change.Write(false);
            h.Receive(change);
            Assert.False(toggle.Toggled);
            Assert.True(toggle.OriginalValue);

            toggle.Toggled = true;
            Assert.True(h.Pipe.Sent(1).Single().ReadBoolean());
        }

        [Fact]
        public void LongStringArrivesAndLeavesInChunks()
        {
            RemotePacketBuilder create = Harness.Create("text", 2, 1, "Title");
            create.Write((int)WidgetText.TextDataType.String);
            create.Write(600u);
            Harness h = Bank(create);
            WidgetText text = h.Widget<WidgetText>("Bank\\Title");
            string full = new string('a', 494) + "bcd";

            h.Receive(Chunk(full, 0, 494, 1));
            Assert.Null(text.Text);
            h.Receive(Chunk(full, 494, 106, 0));
            Assert.Equal(full, text.Text);
            Assert.Equal(full, text.OriginalText);
            Assert.Equal(600u, text.MaxLength);
            Assert.Empty(h.Pipe.Writes);

            text.Text = new string('x', 495);
            var chunks = h.Pipe.Sent(2).Select(p => new { Length = p.ReadUInt16(), Offset = p.ReadUInt16(), CountDown = p.ReadInt16(), Bytes = p.ReadToEnd() }).ToList();
            Assert.Equal(new[] { 494, 106 }, chunks.Select(c => (int)c.Length));
            Assert.Equal(new[] { 0, 494 }, chunks.Select(c => (int)c.Offset));
            Assert.Equal(new[] { 1, 0 }, chunks.Select(c => (int)c.CountDown));
            Assert.Equal((byte)'x', chunks[1].Bytes[0]);
            Assert.Equal(0, chunks[1].Bytes[1]);
        }

        private static RemotePacketBuilder Chunk(string text, int offset, int length, short countDown)
        {
            RemotePacketBuilder chunk = Harness.Message(BankCommand.PacketChanged, "text", 2);
            chunk.Write((ushort)length);
            chunk.Write((ushort)offset);
            chunk.Write(countDown);
            byte[] bytes = Encoding.Default.GetBytes(text.PadRight(offset + length, '\0').Substring(offset, length));
            foreach (byte b in bytes)
                chunk.Write(b);
            return chunk;
        }

        [Fact]
        public void NumberTextIsSentAndReadAsItsType()
        {
            RemotePacketBuilder create = Harness.Create("text", 2, 1, "Lives");
            create.Write((int)WidgetText.TextDataType.Integer);
            Harness h = Bank(create);
            WidgetText text = h.Widget<WidgetText>("Bank\\Lives");
            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "text", 2);
            change.Write((ushort)0);
            change.Write((ushort)0);
            change.Write((short)0);
            change.Write(42);
            h.Receive(change);
            Assert.Equal("42", text.Text);

            text.Text = "7";
            RemotePacket sent = h.Pipe.Sent(1).Single();
            Assert.Equal(new[] { 0, 0, 0 }, new int[] { sent.ReadUInt16(), sent.ReadUInt16(), sent.ReadInt16() });
            Assert.Equal(7, sent.ReadInt32());
        }

        [Fact]
        public void ImageViewerFileNameGoesBothWays()
        {
            Harness h = Bank(Harness.Create("imgv", 2, 1, "Preview"));
            WidgetImageViewer viewer = h.Widget<WidgetImageViewer>("Bank\\Preview");
            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "imgv", 2);
            change.Write("shot.png");
            h.Receive(change);
            Assert.Equal("shot.png", viewer.Filename);

            viewer.Filename = "other.png";
            Assert.Equal("other.png", h.Pipe.Sent(1).Single().ReadString());
        }

        [Fact]
        public void MatrixValueGoesBothWaysAndCreationCommandsAreDrained()
        {
            RemotePacketBuilder create = Harness.Create("mx33", 2, 1, "Transform");
            foreach (float value in Enumerable.Range(1, 9).Select(v => (float)v).Concat(new[] { -5f, 5f, 0.25f }))
                create.Write(value);
            Harness h = Bank(create);
            WidgetMatrix33 matrix = h.Widget<WidgetMatrix33>("Bank\\Transform");
            Assert.Equal(new[] { 7f, 8f, 9f }, matrix.Value[2]);
            Assert.Equal(new[] { -5f, 5f, 0.25f }, new[] { matrix.MinValue, matrix.MaxValue, matrix.Step });

            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "mx33", 2);
            for (int i = 0; i < 9; i++)
                change.Write(i == 4 ? 2f : 0f);
            RemotePacketBuilder row = Harness.Message(BankCommand.PacketRowCreate, "mx33", 2);
            row.Write(12345);
            h.Receive(change, row);
            Assert.Equal(2f, matrix.Value[1][1]);
            Assert.Equal(1f, matrix.OriginalValue[0][0]);
            Assert.DoesNotContain("Error", h.Log.ToString());

            matrix.Value = new[] { new[] { 1f, 0f, 0f }, new[] { 0f, 1f, 0f }, new[] { 0f, 0f, 3f } };
            RemotePacket sent = new RemotePacket(h.Pipe.Writes.Single(), 0);
            Assert.Equal(36, sent.Length);
            Assert.Equal(3f, Enumerable.Range(0, 9).Select(i => sent.ReadFloat()).ToArray()[8]);
        }

        [Fact]
        public void GroupOpenCountComesFromTheGameAndReferencesClimbTheChain()
        {
            Harness h = Bank(Harness.Group(2, 1, "Group"));
            WidgetGroup bank = h.Widget<WidgetGroup>("Bank");
            WidgetGroup group = h.Widget<WidgetGroup>("Bank\\Group");
            Assert.Same(group, bank.Children.Single());

            RemotePacketBuilder shortCount = Harness.Message(BankCommand.PacketChanged, "grup", 2);
            shortCount.Write((short)5);
            h.Receive(shortCount);
            Assert.Equal(5, group.OpenCount);
            RemotePacketBuilder intCount = Harness.Message(BankCommand.PacketChangedInt32, "grup", 2);
            intCount.Write(70000);
            h.Receive(intCount);
            Assert.Equal(70000, group.OpenCount);
            Assert.Empty(h.Pipe.Writes);

            group.AddOpenReference();
            Assert.Equal(70001, group.OpenCount);
            Assert.Equal(1, bank.OpenCount);
            var sent = h.Pipe.Sent(4).Select(p => new { p.Id, p.Command }).ToList();
            Assert.Equal(new[] { 2u, 2u, 1u, 1u }, sent.Select(p => p.Id));
            Assert.Equal("PacketChanged PacketChangedInt32 PacketChanged PacketChangedInt32", string.Join(" ", sent.Select(p => (BankCommand)p.Command)));

            group.RemoveOpenReference();
            Assert.Equal(0, bank.OpenCount);
        }

        [Fact]
        public void UnknownGuidGivesAWidgetThatKeepsItAndSkipsItsPayload()
        {
            RemotePacketBuilder create = Harness.Create("zzzz", 2, 1, "Future");
            create.Write(1.5f);
            Harness h = Bank(create);
            RemotePacketBuilder change = Harness.Message(BankCommand.PacketChanged, "zzzz", 2);
            change.Write(7);
            h.Receive(change);

            WidgetUnknown unknown = h.Widget<WidgetUnknown>("Bank\\Future");
            Assert.Equal("zzzz", unknown.Guid.ToString());
            Assert.DoesNotContain("Error", h.Log.ToString());
        }
    }
}
