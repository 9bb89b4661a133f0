/*
 * Checks the data reader conversion helpers and the date and formatting helpers against fixed
 * inputs. Each reader case builds a one-row reader so a helper can be called on a single value, a
 * DBNull or a missing column.
 */
using System;
using System.Data;
using Model.Helpers;
using Xunit;

namespace Model.Tests
{
    public class MyHelpersTests
    {
        /// <summary>
        /// Builds a one-column table named V holding the value and advances the reader onto that
        /// row, because the helpers read from the current row.
        /// </summary>
        private static IDataReader Row(object value)
        {
            DataTable table = new DataTable();
            table.Columns.Add("V", typeof(object));
            table.Rows.Add(value);
            IDataReader reader = table.CreateDataReader();
            reader.Read();
            return reader;
        }

        [Fact]
        public void ReadersParseValuesAndFallBack()
        {
            // An unparsable value or an unknown column yields the given default (7); a missing
            // column yields "" for strings.
            Assert.Equal(42, Row("42").parseToInt("V"));
            Assert.Equal(7, Row("x").parseToInt("V", 7));
            Assert.Equal(7, Row("1").parseToInt("MISSING", 7));
            Assert.Equal("", Row(DBNull.Value).parseToString("V"));
            Assert.Equal("", Row("a").parseToString("MISSING"));
            // Integer 1 reads as true, yet the string "true" reads as false, and DBNull falls back
            // to the default.
            Assert.True(Row(1).parseToBool("V"));
            Assert.False(Row("true").parseToBool("V"));
            Assert.True(Row(DBNull.Value).parseToBool("V", true));
            // The string "0" becomes DateTime.MinValue for dates but nine hours for time spans.
            Assert.Equal(DateTime.MinValue, Row("0").parseToDate("V"));
            Assert.Equal(new DateTime(2024, 3, 5), Row(new DateTime(2024, 3, 5)).parseToDate("V"));
            Assert.Equal(new TimeSpan(9, 0, 0), Row("0").parseToTimeSpan("V"));
        }

        [Fact]
        public void DateHelpersFollowTheSaeRules()
        {
            DateTime date = new DateTime(2024, 3, 31, 14, 5, 9);
            Assert.Equal("31/03/2024 14:05:09.000", date.toFormatSAE());
            // From 31 March 2024, the previous month runs from 1 February to 29 February at
            // 23:59:59, the leap day.
            Assert.Equal(new DateTime(2024, 2, 1), date.previousMonthStar());
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59), date.previousMonthEnd());
            // 23:00 on the 10th to 01:00 on the 12th is 26 hours but counts as 2, so whole
            // calendar days are counted, not elapsed time.
            Assert.Equal(2, new DateTime(2024, 1, 10, 23, 0, 0).DiffInDays(new DateTime(2024, 1, 12, 1, 0, 0)));
            Assert.Equal(new DateTime(2024, 3, 31, 23, 59, 59), date.SetTimeEnd());
            // The key is right-aligned to width 5 with leading spaces.
            Assert.Equal("   12", MyHelpers.setFormatClaveSae("12", 5));
            Assert.Equal("0", float.NaN.parseToFloatRound());
        }
    }
}
