/*
 * Checks the amount-in-words text for peso amounts: units, hundreds, thousands and millions, with
 * and without cents.
 */
using Model.Concrete;
using Xunit;

namespace Model.Tests
{
    public class ConvertNumberToLetterTests
    {
        private readonly ConvertNumberToLetter converter = new ConvertNumberToLetter();

        [Theory]
        [InlineData(1, "UN PESO 00/100")]
        [InlineData(100, "CIEN PESOS 00/100")]
        [InlineData(115, "CIENTO QUINCE PESOS 00/100")]
        [InlineData(1234.56, "UN MIL DOSCIENTOS TREINTA Y CUATRO PESOS 56/100 M.N.")]
        [InlineData(100000, "CIEN MIL PESOS 00/100")]
        [InlineData(1000000, "UN MILLON PESOS 00/100")]
        [InlineData(2500000.5, "DOS MILLONES QUINIENTOS MIL PESOS 50/100 M.N.")]
        [InlineData(0.257, "26/100 M.N.")]
        public void WritesAmountInWords(double amount, string expected)
        {
            // Per the cases, whole amounts end in "00/100" with no "M.N.", while amounts with
            // cents add it. 0.257 is expected as 26 cents with no words before it.
            Assert.Equal(expected, converter.parse(amount).Trim());
        }
    }
}
