/*
 * Reads each command-line argument as a latitude,longitude pair in invariant-culture decimal
 * degrees. It echoes the pair through the latitude and longitude field converters and feeds it to
 * one Areameter as a geographic step. After the last vertex it prints length, perimeter, closure
 * distance and area using Application's distance format and linear unit symbol. Units is never set
 * here, so the defaults apply.
 */
using System;
using System.Globalization;
using GNSS;

namespace GNSSExample
{
    /// <summary>
    /// Measures a course: LAT,LON LAT,LON ... in decimal degrees, invariant culture.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            FieldLatConverter latConverter = new FieldLatConverter();
            FieldLongConverter longConverter = new FieldLongConverter();
            Areameter areameter = new Areameter();

            foreach (string vertex in args)
            {
                string[] parts = vertex.Split(',');
                double latitude = double.Parse(parts[0], CultureInfo.InvariantCulture);
                double longitude = double.Parse(parts[1], CultureInfo.InvariantCulture);
                Console.WriteLine("{0}  {1}", latConverter.ConvertToString(latitude), longConverter.ConvertToString(longitude));
                areameter.Step(latitude, longitude, true);
            }

            string unit = " " + Application.LinearUnitSymbol;
            Console.WriteLine("length:    " + Application.DistanceFormat + unit, areameter.GetLength());
            Console.WriteLine("perimeter: " + Application.DistanceFormat + unit, areameter.GetPerimeter());
            Console.WriteLine("closure:   " + Application.DistanceFormat + unit, areameter.GetClosureDist());
            // Area reuses the distance format, with the unit symbol squared.
            Console.WriteLine("area:      " + Application.DistanceFormat + unit + "²", areameter.GetArea());
        }
    }
}
