/*
 * Exercises Application's static settings and name lookups, the angle, latitude, longitude and
 * decimal converters, Areameter and ExchangeFormatRecord. Settings, Resources and Context are
 * minimal fakes for IUnitSettings, IManMachineInterface and ITypeDescriptorContext. Measured
 * carries a DecimalPlaces attribute for the converter test. Assertions made before any setter
 * check the values that apply while Units or MMI is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using GNSS;
using Xunit;
using DoubleConverter = GNSS.DoubleConverter;

// Application is static: every test that reads or sets Units or MMI stays in this one class, so
// they never run in parallel, and Dispose sets both back to null.
public class GNSSTests : IDisposable
{
    /// <summary>
    /// Settable, so a test can change the system type after handing the object to Application and
    /// see the change without setting Units again.
    /// </summary>
    private class Settings : IUnitSettings
    {
        public SystemType SystemType { get; set; }
        public LinearUnit LinearUnit { get; set; }
        public AngularUnit AngularUnit { get; set; }
        public ConfidenceLevel ConfidenceLevel { get; set; }
    }

    // Answers only the keys it holds, else null; remembers the image keys asked for.
    private class Resources : Dictionary<string, string>, IManMachineInterface
    {
        public List<string> ImagesAsked = new List<string>();

        /// <summary>
        /// Null for a missing key lets Application fall back to another key or to its own text.
        /// </summary>
        public string GetLocalizedString(string value)
        {
            string text;
            return TryGetValue(value, out text) ? text : null;
        }

        public Image GetImage(string value)
        {
            ImagesAsked.Add(value);
            return null;
        }
    }

    private class Context : ITypeDescriptorContext
    {
        public PropertyDescriptor PropertyDescriptor { get; set; }
        public IContainer Container { get { return null; } }
        public object Instance { get { return null; } }
        public void OnComponentChanged() { }
        public bool OnComponentChanging() { return true; }
        public object GetService(Type serviceType) { return null; }
    }

    private class Measured
    {
        [DecimalPlaces(2)]
        public double Height { get; set; }
    }

    public void Dispose()
    {
        Application.Units = null;
        Application.MMI = null;
    }

    /// <summary>
    /// With Units null the defaults are geographic, metres, degrees-minutes-seconds and 95 percent.
    /// Projected survey feet changes the metre ratio and the symbol, OneSigma gives a factor of 1,
    /// and DistanceFormat shows three decimals: 12.3456 becomes 12.346.
    /// </summary>
    [Fact]
    public void Units_DefaultWhileNullThenFromCaller()
    {
        Assert.Equal(SystemType.Geographic, Application.SystemType);
        Assert.Equal(LinearUnit.Meters, Application.LinearUnit);
        Assert.Equal(AngularUnit.DegreesMinutesSeconds, Application.AngularUnit);
        Assert.Equal(ConfidenceLevel.NinetyFivePercent, Application.ConfidenceLevel);
        Assert.Equal("m", Application.LinearUnitSymbol);

        Application.Units = new Settings { SystemType = SystemType.Projected, LinearUnit = LinearUnit.SurveyFeet,
            AngularUnit = AngularUnit.DecimalDegrees, ConfidenceLevel = ConfidenceLevel.OneSigma };

        Assert.Equal(SystemType.Projected, Application.SystemType);
        Assert.Equal(AngularUnit.DecimalDegrees, Application.AngularUnit);
        Assert.Equal(1.0, Application.ErrorPerSigma);
        Assert.Equal(0.304800609601219, Application.MetersPerUnit);
        Assert.Equal("USft", Application.LinearUnitSymbol);
        Assert.Equal("12.346", string.Format(Application.DistanceFormat, 12.3456));
    }

    /// <summary>
    /// The Ratio methods take the level or unit as an argument: 99 percent gives 2.580 and feet
    /// give 0.3048.
    /// </summary>
    [Fact]
    public void Ratios_FollowLevelAndUnit()
    {
        Assert.Equal(1.960, Application.ErrorPerSigma);
        Assert.Equal(2.580, Application.ErrorPerSigmaRatio(ConfidenceLevel.NinetyNinePercent));
        Assert.Equal(1.0, Application.MetersPerUnit);
        Assert.Equal(0.3048, Application.MetersPerUnitRatio(LinearUnit.Feet));
    }

    /// <summary>
    /// Each point is longitude, latitude, height. One degree of longitude at latitude 60 gives
    /// 55560 m, half of 111120 because cos 60° is 0.5. A height change of 5 alone gives 5 m.
    /// </summary>
    [Fact]
    public void GetDistanceInMeters_GeographicShrinksLongitude()
    {
        Assert.Equal(55560.0, Application.GetDistanceInMeters(10, 60, 0, 11, 60, 0), 6);
        Assert.Equal(5.0, Application.GetDistanceInMeters(10, 60, 0, 10, 60, 5), 9);
    }

    /// <summary>
    /// Projected distance is plain 3-D: sqrt(3²+4²+12²) = 13 units, times 0.3048 for feet.
    /// </summary>
    [Fact]
    public void GetDistanceInMeters_ProjectedScalesByUnit()
    {
        Application.Units = new Settings { SystemType = SystemType.Projected, LinearUnit = LinearUnit.Feet };

        Assert.Equal(13 * 0.3048, Application.GetDistanceInMeters(0, 0, 0, 3, 4, 12), 9);
    }

    /// <summary>
    /// Geographic X maps to the Longitude key prefixed by the object name, and a description adds
    /// the Description suffix.
    /// </summary>
    [Fact]
    public void Names_ComeFromCallerInterface()
    {
        Resources resources = new Resources { { "PointLongitude", "Lon." }, { "PointLongitudeDescription", "East of Greenwich" } };
        Application.MMI = resources;

        Assert.Equal("Lon.", Application.GetDisplayName("Point", "X"));
        Assert.Equal("East of Greenwich", Application.GetDescription("Point", "X"));
        Assert.Null(Application.GetImage("Antenna"));
        Assert.Equal(new[] { "Antenna" }, resources.ImagesAsked);
    }

    /// <summary>
    /// Without MMI the key itself comes back, following the system (projected Y is Northing) and
    /// the confidence level. With MMI, a missing prefixed key falls back to the bare key. If both
    /// miss, a display name becomes a Missing Resource text and a description is null. Geocentric
    /// keeps X and Z unchanged.
    /// </summary>
    [Fact]
    public void Names_FollowSystemAndFallBack()
    {
        Settings settings = new Settings { SystemType = SystemType.Projected, ConfidenceLevel = ConfidenceLevel.NinetyNinePercent };
        Application.Units = settings;
        Assert.Equal("PointNorthingDescription", Application.GetDescription("Point", "Y"));
        Assert.Equal("PointNinetyNinePercentError", Application.GetDisplayName("Point", "DZError"));

        Application.MMI = new Resources { { "Easting", "E" }, { "ZDescription", "Up" } };
        Assert.Equal("E", Application.GetDisplayName("Point", "X"));
        Assert.Equal("Missing Resource 'Height'", Application.GetDisplayName("Point", "Z"));
        Assert.Null(Application.GetDescription("Point", "X"));
        settings.SystemType = SystemType.Geocentric;
        Assert.Equal("Up", Application.GetDescription("Point", "Z"));
        Assert.Equal("Missing Resource 'X'", Application.GetDisplayName("Point", "X"));
    }

    /// <summary>
    /// Seconds get five decimals, and a trailing S negates the parsed value.
    /// </summary>
    [Fact]
    public void AngleConverter_ShowsDegreesMinutesSecondsAndParsesBack()
    {
        AngleConverter converter = new AngleConverter();

        Assert.Equal("-45° 07' 30.00000\"", converter.ConvertToString(-45.125));
        Assert.Equal(-45.125, (double)converter.ConvertFromString("45° 07' 30\" S"), 12);
        Assert.Equal("-0° 30' 00.00000\"", converter.ConvertToString(-0.5));
        Assert.Equal(-0.5, (double)converter.ConvertFromString(converter.ConvertToString(-0.5)), 12);
    }

    /// <summary>
    /// Seconds of 9.9999999999 round up to 60 and carry into minutes and degrees. Degrees-minutes
    /// shows seven decimals, and decimal degrees shows nine. Space-separated "10 30 W" still parses
    /// in decimal-degree mode.
    /// </summary>
    [Fact]
    public void AngleConverter_FollowsUnitAndCarriesSixty()
    {
        AngleConverter converter = new AngleConverter();
        Assert.Equal("10° 00' 00.00000\"", converter.ConvertToString(9.9999999999));

        Settings settings = new Settings { AngularUnit = AngularUnit.DegreesMinnutes };
        Application.Units = settings;
        Assert.Equal("-10° 30.0000000'", converter.ConvertToString(-10.5));
        Assert.Equal("-0° 30.0000000'", converter.ConvertToString(-0.5));
        Assert.Equal("10° 00.0000000'", converter.ConvertToString(9.9999999999));

        settings.AngularUnit = AngularUnit.DecimalDegrees;
        Assert.Equal("10.500000000", converter.ConvertToString(10.5));
        Assert.Equal(-10.5, (double)converter.ConvertFromString("10 30 W"));
        Assert.Equal(-10.5, (double)converter.ConvertFromString("-10.5"));
    }

    /// <summary>
    /// The hemisphere letter follows a space instead of a sign, and degrees pad to two digits.
    /// Partial forms and a plain signed decimal also parse.
    /// </summary>
    [Fact]
    public void FieldLatConverter_ShowsHemisphereAndParsesBack()
    {
        FieldLatConverter converter = new FieldLatConverter();

        Assert.Equal("45° 07' 30.00000\" S", converter.ConvertToString(-45.125));
        Assert.Equal("05° 00' 00.00000\" N", converter.ConvertToString(4.99999999999));
        Assert.Equal(-45.125, (double)converter.ConvertFromString("45° 07' 30.00000\" S"), 12);
        Assert.Equal(45.5, (double)converter.ConvertFromString("45° 30' N"));
        Assert.Equal(-45.0, (double)converter.ConvertFromString("45°S"));
        Assert.Equal(-7.25, (double)converter.ConvertFromString("-7.25"));
    }

    /// <summary>
    /// Degrees pad to three digits, and E or W follows with no space. 7.01° is 7° 0' 36".
    /// </summary>
    [Fact]
    public void FieldLongConverter_ShowsEastWestAndParsesBack()
    {
        FieldLongConverter converter = new FieldLongConverter();

        Assert.Equal("122° 30' 00.00000\"W", converter.ConvertToString(-122.5));
        Assert.Equal("007° 00' 36.00000\"E", converter.ConvertToString(7.01));
        Assert.Equal(-122.5, (double)converter.ConvertFromString("122° 30' 00.00000\"W"), 12);
        Assert.Equal(-7.5, (double)converter.ConvertFromString("7° 30' W"));
        Assert.Equal(-7.0, (double)converter.ConvertFromString("7°W"));
    }

    /// <summary>
    /// The attribute's 2 places, reached through the context, win over the constructor's 4, so
    /// 2.1254 becomes 2.13. Without a context the constructor count applies.
    /// </summary>
    [Fact]
    public void DoubleConverter_TakesDecimalsFromAttributeThenConstructor()
    {
        Context context = new Context { PropertyDescriptor = TypeDescriptor.GetProperties(typeof(Measured))["Height"] };

        Assert.Equal("2.13", new DoubleConverter(4).ConvertTo(context, null, 2.1254, typeof(string)));
        Assert.Equal("2.1254", new DoubleConverter(4).ConvertToString(2.1254));
        Assert.Equal("2.1254", new DoubleConverter(null).ConvertToString(2.1254));
        Assert.Equal(2.5, new DoubleConverter(null).ConvertFromString("2.5"));
    }

    /// <summary>
    /// Steps (0,0),(0,10),(10,10) give a triangle of area 50 and length 20. The fourth corner makes
    /// a square of area 100 and length 30, with a closing leg of 10, and perimeter is length plus
    /// closure.
    /// </summary>
    [Fact]
    public void Areameter_MeasuresPlanarSquare()
    {
        Areameter areameter = new Areameter();
        areameter.Step(0, 0, false);
        areameter.Step(0, 10, false);
        areameter.Step(10, 10, false);

        Assert.Equal(50.0, areameter.GetArea());
        Assert.Equal(20.0, areameter.GetLength());

        areameter.Step(10, 0, false);

        Assert.Equal(100.0, areameter.GetArea());
        Assert.Equal(30.0, areameter.GetLength());
        Assert.Equal(10.0, areameter.GetClosureDist());
        Assert.Equal(40.0, areameter.GetPerimeter());
    }

    /// <summary>
    /// Steps take latitude, then longitude, on a sphere of radius 6.371e6 m. 179.999 to -179.999
    /// counts as 0.002° across the date line, not 359.998°. The closing leg is the triangle's
    /// diagonal, and the area comes out negative for this order.
    /// </summary>
    [Fact]
    public void Areameter_MeasuresGeographicCourseAcrossDateLine()
    {
        double degree = 6.371e6 * Math.PI / 180;
        Areameter areameter = new Areameter();
        areameter.Step(0, 179.999, true);
        areameter.Step(0, -179.999, true);
        areameter.Step(0.002, -179.999, true);

        Assert.Equal(0.004 * degree, areameter.GetLength(), 6);
        Assert.Equal(0.002 * Math.Sqrt(2) * degree, areameter.GetClosureDist(), 3);
        Assert.Equal(-0.002 * 0.002 / 2 * degree * degree, areameter.GetArea(), 3);
    }

    /// <summary>
    /// A repeat count returns an array, A5 trims its text, 2X still yields its characters, and
    /// D10.2 reads a D exponent, so 1.5D+03 is 1500. A too-short line makes ReadValues false,
    /// keeping fields already read and null for the rest.
    /// </summary>
    [Fact]
    public void ExchangeFormatRecord_ReadsEachFieldKind()
    {
        ExchangeFormatRecord record = new ExchangeFormatRecord("I4,F7.2,2F5.1,2I3,A5,2X,D10.2");
        record.SetLine("  42" + "  -3.25" + "  1.5 -2.0" + "  7 -8" + " ABC " + "xx" + "   1.5D+03");
        object[] values;

        Assert.True(record.ReadValues(out values));
        Assert.Equal(new object[] { 42, -3.25, new[] { 1.5, -2.0 }, new[] { 7, -8 }, "ABC", "xx", 1500.0 }, values);

        record.SetLine("  42  -3.25");
        Assert.False(record.ReadValues(out values));
        Assert.Equal(new object[] { 42, -3.25, null, null, null, null, null }, values);
    }
}
