/*
 * Accumulates, point by point, the length of a path and the area and perimeter it would have if
 * closed back to its first point. The first Step after construction or Reset only records the
 * start. Each later Step adds the segment from the previous point and recomputes the closing
 * segment from scratch, so the getters describe the path up to the latest point. Geographic input
 * is in degrees and uses a spherical approximation with a 6371 km radius; planar input uses the
 * raw coordinates and their units.
 */
using System;

namespace GNSS
{
    //----'-----------------------------------------------------------------------
    // Routines to keep running totals of the area enclosed by an open or closed
    // courses.  They also compute the perimeter of the area and courses.
    //
    // For geographic input (degrees) the area is given in square meters and the
    // perimeter in meters.
    //----.-----------------------------------------------------------------------

    public class Areameter
    {
        /// <summary>
        /// False until the first point is stored; while it is false, Step only records the start.
        /// </summary>
        private bool computing_area;
        private double closed_area, closed_perimeter, closure_dist;
        private double sum_area_elements;
        /// <summary>
        /// Running sum, in square radians before scaling, of mean latitude times longitude change
        /// over the open segments. The closing term is added only into closed_area and is never
        /// stored here.
        /// </summary>
        private double open_area_radsq, open_perimeter;
        private double min_area_lat, max_area_lat;
        private double last_area_latY, last_area_lonX, start_area_latY, start_area_lonX;
        private double PI = Math.PI, TWOPI = 2 * Math.PI, DEGTORAD = Math.PI / 180.0, RAD2M = 6.371e6;

        // Constructor
        public Areameter()
        {
            Reset();
        }

        public double GetArea()
        {
            return closed_area;
        }

        public double GetPerimeter()
        {
            return closed_perimeter;
        }

        public double GetLength()
        {
            return open_perimeter;
        }

        public double GetClosureDist()
        {
            return closure_dist;
        }

        public void Reset()
        {
            computing_area = false;
            closed_area = 0;
            closure_dist = 0;
            closed_perimeter = 0;
            sum_area_elements = 0;
            open_area_radsq = 0;
            open_perimeter = 0;
            start_area_latY = 0;
            start_area_lonX = 0;
            last_area_latY = 0;
            last_area_lonX = 0;
            min_area_lat = 0;
            max_area_lat = 0;
        }

        /// <summary>
        /// Every call since Reset must pass the same bIsLatLon, because stored points are in
        /// radians for geographic input and in raw units otherwise.
        /// </summary>
        public void Step(double latY, double lonX, bool bIsLatLon)
        {
            if (bIsLatLon)
            {
                latY *= DEGTORAD;
                lonX *= DEGTORAD;
            }

            if (computing_area)
            {
                if (bIsLatLon)
                {
                    double avelat = 0.5 * (latY + last_area_latY);
                    double deltalon = lonX - last_area_lonX;

                    // Wraps the longitude change into the range -π to π, so a segment that crosses
                    // the ±180° meridian counts as going the short way round.
                    if (deltalon < -PI)
                    {
                        deltalon = deltalon + TWOPI;
                    }
                    else if (deltalon > PI)
                    {
                        deltalon = deltalon - TWOPI;
                    }

                    open_area_radsq = open_area_radsq + avelat * deltalon;

                    // The latitude extremes feed the single cosine that scales the whole area.
                    if (latY < min_area_lat)
                    {
                        min_area_lat = latY;
                    }
                    else if (latY > max_area_lat)
                    {
                        max_area_lat = latY;
                    }

                    double coslat = Math.Cos(avelat);
                    double deltalat = latY - last_area_latY;
                    // Segment length uses the equirectangular approximation: the east-west change
                    // is shortened by the cosine of the segment's mean latitude, and the radian
                    // distance is then multiplied by the earth radius to give meters.
                    open_perimeter = open_perimeter + RAD2M * Math.Sqrt(deltalat * deltalat + coslat * coslat * deltalon * deltalon);

                    //' Compute the closed objects values with closed bounded area and sides
                    avelat = 0.5 * (start_area_latY + latY);
                    coslat = Math.Cos(avelat);
                    deltalon = start_area_lonX - lonX;
                    deltalat = start_area_latY - latY;

                    if (deltalon < -PI)
                    {
                        deltalon = deltalon + TWOPI;
                    }
                    else if (deltalon > PI)
                    {
                        deltalon = deltalon - TWOPI;
                    }

                    double avelatmm = Math.Cos(0.5 * (min_area_lat + max_area_lat));
                    // The area is the open sum plus the closing segment's term, scaled by R² and
                    // by the cosine of the latitude halfway between the lowest and highest points
                    // seen, giving square meters.
                    closed_area = RAD2M * RAD2M * avelatmm * (open_area_radsq + (avelat * deltalon));
                    closure_dist = RAD2M * Math.Sqrt(deltalat * deltalat + coslat * coslat * deltalon * deltalon);
                    closed_perimeter = open_perimeter + closure_dist;
                }
                else
                {
                    // In the planar case the closed area is the shoelace formula: sum x_prev·y −
                    // x·y_prev over the open segments, add the closing term, then halve. Example:
                    // points (x,y) (0,0), (1,0), (1,1) give a sum of 1 and an area of 0.5, an open
                    // length of 2 and a closed perimeter of 2 + √2. Counter-clockwise order gives
                    // a positive area.
                    double deltax = (lonX) - start_area_lonX;
                    double deltay = (latY) - start_area_latY;
                    closure_dist = Math.Sqrt(deltax * deltax + deltay * deltay);
                    sum_area_elements = sum_area_elements + (last_area_lonX) * (latY) - (lonX) * (last_area_latY);
                    closed_area = sum_area_elements;

                    // The closing term is skipped when the current point coincides with the start,
                    // where it would be zero anyway.
                    if ((Math.Abs(deltax) > 1.0E-16) || (Math.Abs(deltay) > 1.0E-16))
                    {
                        closed_area = closed_area + (lonX) * (start_area_latY) - (start_area_lonX) * (latY);
                    }

                    closed_area = closed_area / 2;

                    deltax = lonX - last_area_lonX;
                    deltay = latY - last_area_latY;
                    open_perimeter = open_perimeter + Math.Sqrt(deltax * deltax + deltay * deltay);
                    closed_perimeter = open_perimeter + closure_dist;
                }
            }
            else
            {
                start_area_latY = latY;
                start_area_lonX = lonX;
                min_area_lat = latY;
                max_area_lat = latY;
                computing_area = true;
            }

            // The current point becomes the previous point for the next segment, on the first call
            // too.
            last_area_latY = latY;
            last_area_lonX = lonX;
        }
    }
}
