namespace HyperCasual.Analytics
{
    /// <summary>
    /// What AnalyticsManager reads from every event key: the event name and its parameter names.
    /// </summary>
    public interface IEventKey
    {
        string EventName { get; }

        string[] ParameterNames { get; }
    }
}
