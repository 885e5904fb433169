using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LORVIVIO.Telemetry.Extensibility
{
    /// <summary>
    /// Keeps telemetry reports until Flush adds them to the file that the config names.
    /// </summary>
    public class TelemetryClient
    {
        private readonly TelemetryConfig _config;
        private readonly List<string> _reports = new List<string>();

        public TelemetryClient(TelemetryConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Keeps a report of the exception (which may be null) with its properties and metrics.
        /// </summary>
        public void TrackException(Exception exception, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            StringBuilder report = new StringBuilder();
            report.AppendFormat("{0:o} Exception: ", DateTime.UtcNow);
            report.AppendLine(exception == null ? "(no exception object)" : exception.ToString());
            foreach (KeyValuePair<string, string> property in properties ?? new Dictionary<string, string>())
            {
                report.AppendFormat("  {0} = {1}", property.Key, property.Value).AppendLine();
            }
            foreach (KeyValuePair<string, double> metric in metrics ?? new Dictionary<string, double>())
            {
                report.AppendFormat("  {0} = {1}", metric.Key, metric.Value).AppendLine();
            }
            lock (_reports)
            {
                _reports.Add(report.ToString());
            }
        }

        /// <summary>
        /// Adds the kept reports to the report file and forgets them.
        /// </summary>
        public void Flush()
        {
            lock (_reports)
            {
                File.AppendAllText(_config.ReportPath, string.Concat(_reports));
                _reports.Clear();
            }
        }
    }
}
