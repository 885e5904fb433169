namespace LORVIVIO.Telemetry.Extensibility
{
    /// <summary>
    /// Where telemetry goes.
    /// </summary>
    public class TelemetryConfig
    {
        /// <summary>
        /// The file that TelemetryClient.Flush adds its reports to.
        /// </summary>
        public string ReportPath { get; set; }
    }
}
