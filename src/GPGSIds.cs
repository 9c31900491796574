/// <summary>
/// Keeps one event identifier as a compile-time string constant.
/// </summary>
public static class GPGSIds
{
    public const string event_event = "GPGS_EVENT_ID_PLACEHOLDER";
}
