/*
 * Checks two client-side paths: queued mouse events must reach a fake pipe as one packed write,
 * and tracked exceptions must land in a report file exactly once across repeated flushes.
 */
using System;
using System.IO;
using LORVIVIO.Base.Logging;
using LORVIVIO.Telemetry.Extensibility;
using RagInterface;
using Xunit;

namespace LORVIVIO.Tests
{
    public class WpfSideTests
    {
        [Fact]
        public void MouseEventsGoToThePipeAsOneBatchOfRecords()
        {
            FakePipe pipe = new FakePipe();
            InputDispatcher dispatcher = new InputDispatcher(pipe, new TextWriterLog(new StringWriter()));
            dispatcher.QueueMouseEvent(MouseEvent.MouseMove, 320, 120, 0, 640, 480);
            dispatcher.QueueMouseEvent(MouseEvent.LeftButtonDown, 0, 0, 0, 640, 480);
            dispatcher.QueueMouseEvent(MouseEvent.MouseMove, 0, 0, -120, 640, 480);
            Assert.True(dispatcher.ProcessQueue());

            // Three events in 60 bytes means 20-byte records; coordinates are divided by the size,
            // so 320/640 gives 0.5 and 120/480 gives 0.25.
            byte[] records = pipe.Writes[0];
            Assert.Equal(60, records.Length);
            Assert.Equal((uint)MouseEvent.MouseMove, BitConverter.ToUInt32(records, 0));
            Assert.Equal(0.5f, BitConverter.ToSingle(records, 8));
            Assert.Equal(0.25f, BitConverter.ToSingle(records, 12));
            Assert.Equal((uint)MouseEvent.LeftButtonDown, BitConverter.ToUInt32(records, 20));
            // Offset 56 is 16 bytes into the third record, where the wheel delta -120 reads as
            // unsigned 16-bit 0xFF88.
            Assert.Equal(0xFF88, BitConverter.ToUInt16(records, 56));
            // The first call drained the queue, so nothing is left to send.
            Assert.False(dispatcher.ProcessQueue());
        }

        [Fact]
        public void TelemetryFlushWritesTheTrackedReportsOnce()
        {
            string path = Path.GetTempFileName();
            TelemetryClient client = new TelemetryClient(new TelemetryConfig { ReportPath = path });
            client.TrackException(new InvalidOperationException("bank lost"), new System.Collections.Generic.Dictionary<string, string> { { "pipe", "rag_bank" } }, null);
            // A null exception must still produce an entry, marked by placeholder text.
            client.TrackException(null, null, null);
            client.Flush();
            // The repeat flush must not append the reports again, as the IndexOf check confirms.
            client.Flush();

            string report = File.ReadAllText(path);
            File.Delete(path);
            Assert.Contains("System.InvalidOperationException: bank lost", report);
            Assert.Contains("pipe = rag_bank", report);
            Assert.Contains("(no exception object)", report);
            Assert.Equal(report.IndexOf("bank lost"), report.LastIndexOf("bank lost"));
        }
    }
}
