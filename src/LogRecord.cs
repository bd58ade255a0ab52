using System;
using GameAnalyticsSDK;

/// <summary>
/// A log message SGAnalytics queues until its next Update sends it.
/// </summary>
public class LogRecord
{
    public string message;
    public string stack;
    public GA_Error.GAErrorSeverity type;

    public LogRecord(string message, string stack, GA_Error.GAErrorSeverity type, DateTime time)
    {
        this.message = message;
        this.stack = stack;
        this.type = type;
    }
}
