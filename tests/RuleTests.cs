using System.Linq;
using System.Reflection;
using Xunit;

namespace SiemensTagOku.Tests
{
    /// <summary>The rules that the reads and saves rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void AddressSortKey_OrdersByAreaThenNumerically()
        {
            string[] addresses = { "", "DB1.DBX4", "%M10.0", "Q0.1", "%M2.1", "%Q0.0", "%I0.1", null, "%I0.0" };
            Assert.Equal(new[] { "%I0.0", "%I0.1", "%Q0.0", "Q0.1", "%M2.1", "%M10.0", "DB1.DBX4", "", null },
                addresses.OrderBy(a => Driver.Call<string>("AddressSortKey", a)));
        }

        [Theory]
        [InlineData("Motor \"A\";1", "\"Motor \"\"A\"\";1\"")]
        [InlineData("satır\r\niki", "\"satır\r\niki\"")]
        [InlineData("Düz metin", "Düz metin")]
        [InlineData(null, "")]
        public void EscapeCsv_QuotesOnlyWhereNeeded(string value, string expected)
        {
            Assert.Equal(expected, Driver.Call<string>("EscapeCsv", value));
        }

        [Fact]
        public void CalculateOffset_AlignsStandardMembersAndLeavesOptimizedAlone()
        {
            MethodInfo calculate = typeof(TagServices).GetMethod("CalculateOffset", BindingFlags.NonPublic | BindingFlags.Static);
            var args = new object[] { 0, -1, null, "Standard" };
            int Next(string type) { args[2] = type; return (int)calculate.Invoke(null, args); }

            // An unknown type counts as a word; 8-byte and larger types align to 4 like 4-byte ones.
            Assert.Equal(new[] { 0, 2, 4, 8, 16, 20, 276 },
                new[] { "Bool", "Kullanici_Tipi", "Char", "LReal", "Byte", "String", "Int" }.Select(Next));

            // Bools in a row share a byte, bit by bit; the ninth starts the next byte.
            args[0] = 0;
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 1 }, Enumerable.Repeat("Bool", 9).Select(Next).ToArray());
            Assert.Equal(0, args[1]);
            Assert.Equal(2, Next("Int"));

            args[3] = "Optimized";
            Assert.Equal(0, Next("DWord"));
            Assert.Equal(4, args[0]);
        }
    }
}
