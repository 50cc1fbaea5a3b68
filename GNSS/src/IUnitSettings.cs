namespace GNSS
{
    public enum SystemType
    {
        Geographic,
        Geocentric,
        // Shown as Easting and Northing.
        Projected
    }

    public enum LinearUnit
    {
        Meters,
        Feet,
        SurveyFeet
    }

    public enum AngularUnit
    {
        DecimalDegrees,
        DegreesMinnutes,
        DegreesMinutesSeconds
    }

    public enum ConfidenceLevel
    {
        OneSigma,
        NinetyFivePercent,
        NinetyNinePercent
    }

    /// <summary>
    /// The user's unit settings, handed in by the host program through Application.Units.
    /// </summary>
    public interface IUnitSettings
    {
        SystemType SystemType { get; }

        LinearUnit LinearUnit { get; }

        AngularUnit AngularUnit { get; }

        ConfidenceLevel ConfidenceLevel { get; }
    }
}
