namespace LORVIVIO.Telemetry.Extensibility
{
    /// <summary>
    /// A module that reports telemetry once it is initialised with the application's config.
    /// </summary>
    public interface ITelemetryModule
    {
        void Initialise(TelemetryConfig config);
    }
}
