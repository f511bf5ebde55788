// STAND-IN for the Zeptomoby.OrbitTools library (an SGP4/SDP4 orbit propagator), which no package
// registry here serves. It holds only the members TleToolsConsole.CheckTle calls, and propagates
// plain two-body motion with a mean motion that grows by the TLE's first derivative, enough to
// tell a usable element set from a broken or decaying one. It is not SGP4.
using System;
using System.Globalization;

namespace Zeptomoby.OrbitTools
{
    /// <summary>
    /// Tle:  the fields of a two-line element set, read from their fixed columns
    /// </summary>
    public class Tle
    {
        internal DateTime epoch;
        internal double meanMotionDot;     // rev/day^2
        internal double inclination;       // radians
        internal double rightAscension;    // radians
        internal double eccentricity;
        internal double argumentOfPerigee; // radians
        internal double meanAnomaly;       // radians
        internal double meanMotion;        // rev/day

        public Tle(string name, string line1, string line2)
        {
            int year = Convert.ToInt32(line1.Substring(18, 2));
            double day = Field(line1, 21, 32);

            // Two-digit years 57-99 are 19xx, the others 20xx.
            year += (year >= 57) ? 1900 : 2000;
            epoch = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(day - 1.0);

            // The format stores half of the first derivative of mean motion.
            meanMotionDot = 2.0 * Field(line1, 34, 43);

            inclination = Radians(Field(line2, 9, 16));
            rightAscension = Radians(Field(line2, 18, 25));
            eccentricity = double.Parse("0." + line2.Substring(26, 7).Trim(), CultureInfo.InvariantCulture);
            argumentOfPerigee = Radians(Field(line2, 35, 42));
            meanAnomaly = Radians(Field(line2, 44, 51));
            meanMotion = Field(line2, 53, 63);
        }

        // Columns first to last, counted from 1 as the TLE format gives them.
        private static double Field(string line, int first, int last)
        {
            return double.Parse(line.Substring(first - 1, last - first + 1).Trim(), CultureInfo.InvariantCulture);
        }

        private static double Radians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }

    /// <summary>
    /// Orbit:  two-body propagation of a Tle
    /// </summary>
    public class Orbit
    {
        private const double earthMu = 398600.4418;     // km^3/s^2
        private const double earthRadius = 6378.135;    // km

        private Tle tle;

        public Orbit(Tle tle)
        {
            this.tle = tle;
        }

        public TimeSpan TPlusEpoch(DateTime utc)
        {
            return utc - tle.epoch;
        }

        /// <summary>
        /// GetPosition:  inertial position (km) the given minutes after the epoch; throws when the
        /// orbit is not an ellipse or its perigee lies below the Earth's radius (decayed)
        /// </summary>
        public EciTime GetPosition(double minutes)
        {
            double days = minutes / 1440.0;
            double e = tle.eccentricity;

            if (e < 0.0 || e >= 1.0)
            {
                throw new ArgumentException("Eccentricity out of range: " + e);
            }

            double revPerDay = tle.meanMotion + tle.meanMotionDot * days;
            double radPerSecond = revPerDay * 2.0 * Math.PI / 86400.0;
            double semiMajorAxis = Math.Pow(earthMu / (radPerSecond * radPerSecond), 1.0 / 3.0);

            if (semiMajorAxis * (1.0 - e) < earthRadius)
            {
                throw new ArgumentException("Satellite decayed: perigee below the Earth's radius");
            }

            // Mean anomaly from the mean motion integrated over the elapsed time.
            double revolutions = tle.meanMotion * days + 0.5 * tle.meanMotionDot * days * days;
            double meanAnomaly = tle.meanAnomaly + 2.0 * Math.PI * revolutions;

            // Kepler's equation E - e sin E = M, by Newton's method.
            double eccentricAnomaly = meanAnomaly;
            for (int i = 0; i < 20; i++)
            {
                eccentricAnomaly -= (eccentricAnomaly - e * Math.Sin(eccentricAnomaly) - meanAnomaly) /
                                    (1.0 - e * Math.Cos(eccentricAnomaly));
            }

            // In the orbit's plane, then turned by perigee, inclination and node into the inertial frame.
            double p = semiMajorAxis * (Math.Cos(eccentricAnomaly) - e);
            double q = semiMajorAxis * Math.Sqrt(1.0 - e * e) * Math.Sin(eccentricAnomaly);

            double cosW = Math.Cos(tle.argumentOfPerigee), sinW = Math.Sin(tle.argumentOfPerigee);
            double cosI = Math.Cos(tle.inclination), sinI = Math.Sin(tle.inclination);
            double cosO = Math.Cos(tle.rightAscension), sinO = Math.Sin(tle.rightAscension);

            double x = (cosO * cosW - sinO * sinW * cosI) * p + (-cosO * sinW - sinO * cosW * cosI) * q;
            double y = (sinO * cosW + cosO * sinW * cosI) * p + (-sinO * sinW + cosO * cosW * cosI) * q;
            double z = (sinW * sinI) * p + (cosW * sinI) * q;

            return new EciTime(x, y, z);
        }
    }

    /// <summary>
    /// EciTime:  an inertial position (km)
    /// </summary>
    public class EciTime
    {
        internal double x, y, z;

        internal EciTime(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// GeoTime:  the latitude of an EciTime position
    /// </summary>
    public class GeoTime
    {
        private EciTime eci;

        public GeoTime(EciTime eci)
        {
            this.eci = eci;
        }

        public double LatitudeRad
        {
            get { return Math.Atan2(eci.z, Math.Sqrt(eci.x * eci.x + eci.y * eci.y)); }
        }
    }
}
