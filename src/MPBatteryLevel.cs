/// <summary>
/// Battery states with CHARGING fixed at zero, followed by levels ascending from CRITICAL to MAX.
/// </summary>
public enum MPBatteryLevel
{
    CHARGING = 0,
    CRITICAL_LEVEL,
    LOW_LEVEL,
    MEDIUM_LEVEL,
    HIGH_LEVEL,
    MAX_LEVEL
}
