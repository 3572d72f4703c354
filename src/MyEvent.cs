using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Client-side copy of the current event built from the server reply. The score is kept per event
/// in ObscuredPrefs, so it survives a restart.
/// </summary>
public class MyEvent
{
    public int Id { get; private set; }
    public int League { get; private set; }
    public E_EventType EventType { get; private set; }
    public bool IsMemeber { get; private set; }
    public E_EventStatus EventStatus { get; set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }

    /// <summary>
    /// False while the score has changed since it was last sent.
    /// </summary>
    public bool IsSyncScore { get; set; } = true;

    public int Score
    {
        get => ObscuredPrefs.GetInt($"event_score_{Id}", 0);
        set => ObscuredPrefs.SetInt($"event_score_{Id}", value);
    }

    /// <summary>
    /// The server sends the times as text; they are read as UTC, like the network clock.
    /// </summary>
    public MyEvent(Response.Event value)
    {
        Id = value.event_id;
        League = value.league;
        EventType = value.event_type;
        IsMemeber = value.is_member;
        EventStatus = value.status;
        StartTime = DateTime.Parse(value.start_time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        EndTime = DateTime.Parse(value.end_time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }
}
