namespace LORVIVIO.Base.Logging
{
    /// <summary>
    /// Log that the libraries write their messages, errors and timings to.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Logs a message under a context.
        /// </summary>
        void MessageCtx(string context, string format, params object[] args);

        /// <summary>
        /// Logs an error under a context.
        /// </summary>
        void ErrorCtx(string context, string format, params object[] args);

        /// <summary>
        /// Starts timing a step under a context; ProfileEnd closes the newest one.
        /// </summary>
        void ProfileCtx(string context, string format, params object[] args);

        /// <summary>
        /// Ends the newest timing started with ProfileCtx and logs how long it took.
        /// </summary>
        void ProfileEnd();
    }
}
