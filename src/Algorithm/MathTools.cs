using System;
using System.Globalization;

namespace Algorithm
{
    /// <summary>
    /// Angle conversions and the number formatters used by every screen. All formatters round to
    /// Decimal places (read at call time) and return plain numbers in the current culture; the
    /// caller appends the unit, except for the D-M-S strings, which are complete.
    /// </summary>
    public static class MathTools
    {
        /// <summary>
        /// Decimal places used by every formatter. Values outside 0..15 are clamped when used.
        /// </summary>
        public static int Decimal = 3;

        private static int Places
        {
            get
            {
                return Math.Max(0, Math.Min(15, Decimal));
            }
        }

        /// <summary>
        /// x rounded to Decimal places (Math.Round, half to even).
        /// </summary>
        public static double Round(double x)
        {
            // Adding 0.0 turns a negative zero into zero, so "-0.000" is never printed.
            return Math.Round(x, Places) + 0.0;
        }

        /// <summary>
        /// x rounded to Decimal places: fixed places when isSimplify is false, trailing zeros and a
        /// dangling separator removed when true.
        /// </summary>
        public static string RoundStr(double x, bool isSimplify = false)
        {
            string s = Round(x).ToString("F" + Places, CultureInfo.CurrentCulture);
            if (!isSimplify)
            {
                return s;
            }
            string sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (Places > 0 && s.Contains(sep))
            {
                s = s.TrimEnd('0');
                if (s.EndsWith(sep))
                {
                    s = s.Substring(0, s.Length - sep.Length);
                }
            }
            return s;
        }

        /// <summary>
        /// Like RoundStr, with an explicit "+" for values that stay positive after rounding.
        /// </summary>
        public static string RoundStrWithSymbol(double x)
        {
            return (Round(x) > 0 ? "+" : string.Empty) + RoundStr(x);
        }

        /// <summary>
        /// x rounded to Decimal places with trailing zeros trimmed, e.g. 12.5 rather than 12.500.
        /// </summary>
        public static string SimplifyRoundStr(this double x)
        {
            return RoundStr(x, true);
        }

        /// <summary>
        /// Relative closure as "1/N": N = round(1/x) for 0 &lt; x &lt; 1, round(x) otherwise; "0" for 0.
        /// </summary>
        public static string FractionStr(this double x)
        {
            if (x == 0)
            {
                return "0";
            }
            double n = (x > 0 && x < 1) ? Math.Round(1 / x) : Math.Round(x);
            return "1/" + n.ToString("F0", CultureInfo.CurrentCulture);
        }

        public static double Rad2Deg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        public static double Deg2Rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        /// <summary>
        /// Degrees, minutes, seconds to decimal degrees. A negative d makes the whole value
        /// negative: (-30, 15, 0) gives -30.25.
        /// </summary>
        public static double Sexagesimal2Decimal(double d, double m, double s)
        {
            if (d < 0)
            {
                return -(-d + m / 60.0 + s / 3600.0);
            }
            return d + m / 60.0 + s / 3600.0;
        }

        public static double Sexagesimal2Rad(double d, double m, double s)
        {
            return Deg2Rad(Sexagesimal2Decimal(d, m, s));
        }

        /// <summary>
        /// Decimal degrees as a plain number (no "°"), rounded to Decimal places; trimmed when
        /// isSimplify is true.
        /// </summary>
        public static string Sexagesimal2DecimalStr(double d, double m, double s, bool isSimplify = false)
        {
            return RoundStr(Sexagesimal2Decimal(d, m, s), isSimplify);
        }

        /// <summary>
        /// Radians to decimal degrees rounded to Decimal places (fixed); "°" appended when
        /// withSymbol is true.
        /// </summary>
        public static string Rad2DegStr(double rad, bool withSymbol = false)
        {
            return RoundStr(Rad2Deg(rad)) + (withSymbol ? "°" : string.Empty);
        }

        /// <summary>
        /// Degrees to radians rounded to Decimal places (fixed).
        /// </summary>
        public static string Deg2RadStr(double deg)
        {
            return RoundStr(Deg2Rad(deg));
        }

        /// <summary>
        /// {d, m, s} with whole seconds, rounded with carry (30.2 gives {30, 12, 0}). For a
        /// negative value the sign goes on the first non-zero part: -30.5 gives {-30, 30, 0},
        /// -0.5 gives {0, -30, 0}; Sexagesimal2Decimal reads both back.
        /// </summary>
        public static int[] Decimal2Sexagesimal(double deg)
        {
            long total = TotalSeconds(deg);
            int[] r = new int[] { (int)(total / 3600), (int)(total / 60 % 60), (int)(total % 60) };
            if (deg < 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (r[i] != 0)
                    {
                        r[i] = -r[i];
                        break;
                    }
                }
            }
            return r;
        }

        public static int[] Rad2SexagesimalDeg(double rad)
        {
            return Decimal2Sexagesimal(Rad2Deg(rad));
        }

        /// <summary>
        /// d + "°" + m + "′" + s + "″" with whole seconds rounded with carry, no padding, not
        /// normalised; a negative value keeps its sign in front ("-0°0′36″").
        /// </summary>
        public static string Decimal2SexagesimalStr(double deg)
        {
            if (double.IsNaN(deg) || double.IsInfinity(deg))
            {
                return deg.ToString(CultureInfo.CurrentCulture);
            }
            long total = TotalSeconds(deg);
            string sign = (deg < 0 && total != 0) ? "-" : string.Empty;
            return sign + (total / 3600) + "°" + (total / 60 % 60) + "′" + (total % 60) + "″";
        }

        public static string Rad2SexagesimalDegStr(double rad)
        {
            return Decimal2SexagesimalStr(Rad2Deg(rad));
        }

        /// <summary>
        /// |deg| in whole seconds, rounded (half to even), so 59′59.6″ carries into the minutes.
        /// </summary>
        private static long TotalSeconds(double deg)
        {
            return (long)Math.Round(Math.Abs(deg) * 3600.0);
        }
    }
}
