/*
 * Writes each log entry as one "[level] context: message" line and locks the writer so lines from
 * concurrent calls do not interleave. ProfileCtx writes a start line and pushes a running
 * stopwatch. ProfileEnd pops the newest one and writes its elapsed time under the same context, so
 * nested timings close innermost first.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace LORVIVIO.Base.Logging
{
    /// <summary>
    /// Writes each log entry as one line to a TextWriter, such as Console.Out.
    /// </summary>
    public class TextWriterLog : ILog
    {
        private readonly TextWriter _writer;
        private readonly Stack<KeyValuePair<string, Stopwatch>> _profiles = new Stack<KeyValuePair<string, Stopwatch>>();

        public TextWriterLog(TextWriter writer)
        {
            _writer = writer;
        }

        public void MessageCtx(string context, string format, params object[] args)
        {
            Write("Message", context, format, args);
        }

        public void ErrorCtx(string context, string format, params object[] args)
        {
            Write("Error", context, format, args);
        }

        public void ProfileCtx(string context, string format, params object[] args)
        {
            Write("Profile", context, format, args);
            _profiles.Push(new KeyValuePair<string, Stopwatch>(context, Stopwatch.StartNew()));
        }

        public void ProfileEnd()
        {
            // A ProfileEnd with no open timing writes nothing.
            if (_profiles.Count > 0)
            {
                KeyValuePair<string, Stopwatch> profile = _profiles.Pop();
                // ElapsedMilliseconds counts whole milliseconds, so a 12.7 ms step is logged as
                // "Done in 12 ms."
                Write("Profile", profile.Key, "Done in {0} ms.", new object[] { profile.Value.ElapsedMilliseconds });
            }
        }

        /// <summary>
        /// A message with no arguments is written as it is, so braces in it need no escaping.
        /// </summary>
        private void Write(string level, string context, string format, object[] args)
        {
            // Once arguments are given, braces in the format are format items and must be escaped.
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            lock (_writer)
            {
                _writer.WriteLine("[{0}] {1}: {2}", level, context, message);
            }
        }
    }
}
