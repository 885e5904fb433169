/*
 * Sends unhandled exceptions to telemetry: Initialise creates the client and hooks both the WPF
 * dispatcher's and the app domain's unhandled-exception events, and both handlers funnel into one
 * method that tracks and flushes.
 */
using System;
using System.Windows;
using LORVIVIO.Telemetry.Extensibility;

namespace LORVIVIO.Telemetry.WpfApplications
{

public class
    UnhandledExceptionModule :
    ITelemetryModule
{
#region Private Data
    private TelemetryClient _client;
#endregion // Private Data
    
#region ITelemetryModule Interface Methods
    public void
    Initialise(TelemetryConfig config)
    {
        this._client = new TelemetryClient(config);
        Application app = Application.Current;
        // Application.Current is null without a WPF Application, which leaves only the app-domain
        // event hooked.
        if (null != app)
        {
            app.DispatcherUnhandledException +=
                new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(
                    this.OnUnhandledException);
        }
        AppDomain.CurrentDomain.UnhandledException +=
            new UnhandledExceptionEventHandler(
                this.OnUnhandledException);
    }
#endregion // ITelemetryModule Interface Methods
    
#region Private Methods
    private void
    OnUnhandledException(object s, 
        System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Handled stays false, so the exception still continues as unhandled after it is tracked.
        this.OnUnhandledException(e.Exception);
    }

    private void
    OnUnhandledException(object s, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject need not be an Exception, so the exception passed on can be null.
        this.OnUnhandledException(e.ExceptionObject as Exception);
    }

    private void 
    OnUnhandledException(Exception exception)
    {
        this._client.TrackException(exception, null, null);
        // Flushing at once matters because the process may end soon after this handler returns.
        this._client.Flush();
    }
#endregion // Private Methods
}

} // LORVIVIO.Telemetry.WpfApplications namespace
