namespace fennoren.historian.contract
{
    /// <summary>
    /// Severity of a historian event, stored as its number. Information is another name for Info
    /// and FatalError for Critical.
    /// </summary>
    public enum EventSeverity
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Information = Info,
        Warning = 3,
        Error = 4,
        Critical = 5,
        FatalError = Critical,
        SystemMessage = 6,
    }
}
