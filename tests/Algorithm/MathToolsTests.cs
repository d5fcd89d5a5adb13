/*
 * Checks MathTools angle conversions and number formatting. MathTools.Decimal (the number of
 * decimals in formatted output) and the current culture are process-wide state. The fixture
 * therefore sets InvariantCulture and 3 decimals before each test and restores both in Dispose.
 */
using System.Globalization;
using Algorithm;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit does not run test classes of the same collection in parallel, which keeps the shared
    /// Decimal setting stable within this class.
    /// </summary>
    [Collection("MathTools.Decimal")]
    public class MathToolsTests : System.IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body replaces the culture, so Dispose
        /// can put back the caller's culture.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public MathToolsTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            MathTools.Decimal = 3;
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            MathTools.Decimal = 3;
        }

        /// <summary>
        /// Seconds round to whole numbers and carry upward: 10°59′59.6″ becomes 11°0′0″, and
        /// 29.99999° becomes 30°0′0″. In the integer array the sign sits on the first nonzero part,
        /// so -0.01° is 0, 0, -36, while the string puts the minus sign in front. 400.25 shows that
        /// values are not reduced to 0–360.
        /// </summary>
        [Theory]
        [InlineData(30.2, "30°12′0″", 30, 12, 0)]
        [InlineData(10 + 59 / 60.0 + 59.6 / 3600, "11°0′0″", 11, 0, 0)]
        [InlineData(29.99999, "30°0′0″", 30, 0, 0)]
        [InlineData(-30.5, "-30°30′0″", -30, 30, 0)]
        [InlineData(-0.01, "-0°0′36″", 0, 0, -36)]
        [InlineData(400.25, "400°15′0″", 400, 15, 0)]
        public void SexagesimalRoundsWholeSecondsWithCarryAndKeepsSign(double deg, string text, int d, int m, int s)
        {
            Assert.Equal(text, MathTools.Decimal2SexagesimalStr(deg));
            Assert.Equal(text, MathTools.Rad2SexagesimalDegStr(MathTools.Deg2Rad(deg)));
            Assert.Equal(new[] { d, m, s }, MathTools.Decimal2Sexagesimal(deg));
            Assert.Equal(new[] { d, m, s }, MathTools.Rad2SexagesimalDeg(MathTools.Deg2Rad(deg)));
            // Converting the whole units back lands within half a second of the input.
            Assert.InRange(MathTools.Sexagesimal2Decimal(d, m, s) - deg, -0.5 / 3600, 0.5 / 3600);
        }

        [Fact]
        public void SexagesimalToDecimal()
        {
            Assert.Equal(-30.25, MathTools.Sexagesimal2Decimal(-30, 15, 0), 12);
            Assert.Equal(30.5125, MathTools.Sexagesimal2Decimal(30, 30, 45), 12);
            Assert.Equal(System.Math.PI, MathTools.Sexagesimal2Rad(180, 0, 0), 12);
            // 30°30′46″ is 30.51278…, rounded to the 3 decimals of Decimal. The true flag drops
            // trailing zeros.
            Assert.Equal("30.513", MathTools.Sexagesimal2DecimalStr(30, 30, 46));
            Assert.Equal("30.5", MathTools.Sexagesimal2DecimalStr(30, 30, 0, true));
            Assert.Equal("-30.25", MathTools.Sexagesimal2DecimalStr(-30, 15, 0, true));
        }

        [Fact]
        public void RoundingFormats()
        {
            // RoundStr pads to Decimal places, and true trims trailing zeros. Large values get no
            // group separators.
            Assert.Equal("123.400", MathTools.RoundStr(123.4));
            Assert.Equal("1234567.000", MathTools.RoundStr(1234567, false));
            Assert.Equal("123.4", MathTools.RoundStr(123.4, true));
            Assert.Equal("123.4", 123.40004.SimplifyRoundStr());
            Assert.Equal("-2", MathTools.SimplifyRoundStr(-1.99996));
            // -0.0001 rounds to "0.000" with no minus sign, and the signed variant adds + only
            // when the rounded value is nonzero.
            Assert.Equal("0.000", MathTools.RoundStr(-0.0001));
            Assert.Equal("+0.012", MathTools.RoundStrWithSymbol(0.0123));
            Assert.Equal("-0.012", MathTools.RoundStrWithSymbol(-0.0123));
            Assert.Equal("0.000", MathTools.RoundStrWithSymbol(0.0001));
            Assert.Equal(1.235, MathTools.Round(1.23456));
            // true appends a degree sign.
            Assert.Equal("180.000°", MathTools.Rad2DegStr(System.Math.PI, true));
            Assert.Equal("-0.500", MathTools.Rad2DegStr(MathTools.Deg2Rad(-0.5)));
            Assert.Equal("3.142", MathTools.Deg2RadStr(180));
            // With one decimal, 1.96 rounds up to 2.0, and trimming removes the decimal point
            // entirely. Under de-DE the separator follows the culture, still without grouping.
            MathTools.Decimal = 1;
            Assert.Equal("2.0", MathTools.RoundStr(1.96));
            Assert.Equal("2", MathTools.RoundStr(1.96, true));
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("1234,5", MathTools.RoundStr(1234.5));
            Assert.Equal("1234,5", MathTools.RoundStr(1234.5, true));
        }

        /// <summary>
        /// Values below 1 print as 1/ followed by the rounded reciprocal (1/12345.4 gives 1/12345).
        /// A value of 2000 prints as 1/2000 too, so a value above 1 is taken as the denominator,
        /// and zero prints "0".
        /// </summary>
        [Theory]
        [InlineData(0.0005, "1/2000")]
        [InlineData(1 / 12345.4, "1/12345")]
        [InlineData(2000.0, "1/2000")]
        [InlineData(0.0, "0")]
        public void FractionStr(double x, string expected)
        {
            Assert.Equal(expected, x.FractionStr());
        }
    }
}
