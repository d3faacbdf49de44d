namespace ScanFine.Core.Detection;

/// <summary>
/// Conversions between degrees, radians and quarter-turns.
///
/// <para>
/// Rotations are in degrees, because that is how the transforms take them.
/// </para>
/// </summary>
public static class Angles
{
    public const double DegreesPerHalfTurn = 180.0;
    public const double DegreesPerQuarterTurn = 90.0;
    public const int QuarterTurnsPerRevolution = 4;

    /// <summary>
    /// Half a quarter turn: a tilt beyond this is nearer the next quarter turn.
    /// </summary>
    public const double MaxTiltDegrees = 45.0;

    /// <summary>
    /// Normalizes any signed number of quarter-turns into [0, 3], so -1 is 3, not
    /// an index error wearing a negative sign.
    /// </summary>
    public static int NormalizeQuarters(int quarters) =>
        ((quarters % QuarterTurnsPerRevolution) + QuarterTurnsPerRevolution) % QuarterTurnsPerRevolution;

    /// <summary>
    /// 180 degrees is π radians, so 90 becomes π/2.
    /// </summary>
    public static double ToRadians(double degrees) => degrees * Math.PI / DegreesPerHalfTurn;

    public static double ToDegrees(double radians) => radians * DegreesPerHalfTurn / Math.PI;
}
