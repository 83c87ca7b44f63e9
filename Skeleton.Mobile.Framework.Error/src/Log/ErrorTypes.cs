namespace Skeleton.Mobile.Framework.Error.Log
{
    /// <summary>
    /// Kind of a log record; the name is written at the head of each record.
    /// </summary>
    public enum ErrorTypes
    {
        Unknown = 0,
        Info,
        Information,
        INF,
        INFO_MESAGE,
        Message,
        Event,
        Log,
        Debug,
        Development,
        Test,
        InitData,
        SharedResources,
        User,
        App,
        Alert,
        Warning,
        IncorrectFormat,
        Error,
        AppError,
        ApplicationError,
        DATABASE,
        DATABASE_INSERT,
        NULL_INSTANCE,
        Exception,
        Critical,
        Fatal
    }
}
