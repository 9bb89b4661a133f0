/*
 * Extension helpers for reading loosely typed database rows and for formatting dates, text and
 * numbers. The IDataReader readers look up a column by name, turn its value into text and parse
 * that text, swallowing every exception so that a missing column or a bad value gives a fallback
 * instead of an error. The date helpers move times to day boundaries or month ranges, and several
 * helpers depend on the current culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace Model.Helpers
{
    public static class MyHelpers
    {
        /// <summary>
        /// Drops the time of day from both ends, so the result counts calendar days and the order
        /// of the arguments does not matter; a date at 23:00 and one at 01:00 two days earlier give
        /// 2.
        /// </summary>
        public static int DiffInDays(this DateTime start ,DateTime end)
        {
            start = new DateTime(start.Year, start.Month, start.Day);
            end = new DateTime(end.Year, end.Month, end.Day);
            var time = start - end;
            var days =(int) Math.Ceiling(time.TotalDays);
            days = Math.Abs(days);
            return days;
        }

        /// <summary>
        /// Lowers only the first character, using current-culture rules, so "ABC" becomes "aBC";
        /// null and empty strings come back unchanged.
        /// </summary>
        public static string ToLowerFirstLetter(this String str)
        {
            if (!String.IsNullOrEmpty(str))
            {
                String firstLetter = str[0]+"";
                firstLetter = firstLetter.ToLower();
                str = str.Remove(0,1);
                str = firstLetter + str;
            }

            return str;
        }

        /// <summary>
        /// A database null becomes empty text through ToString, and any exception, such as an
        /// unknown column, also yields the empty string.
        /// </summary>
        public static string parseToString(this IDataReader reader, string key)
        {
            string value ="";
            try
            {
                value = reader[key].ToString();
            }
            catch (Exception)
            {
              
            }
            return value;
        }

        /// <summary>
        /// When the text does not parse, or reading fails, valorDefault is returned.
        /// </summary>
        public static int parseToInt(this IDataReader reader, string key,int valorDefault=0)
        {
            int resultado = valorDefault;
            try
            {
                string valor = reader[key].ToString();
                int parsed;
                if (int.TryParse(valor, out parsed))
                    resultado = parsed;

            }catch(Exception)
            {
             
            }
            return resultado;
        }


        /// <summary>
        /// Same as parseToInt: unparseable text gives valorDefault; parsing follows the
        /// current culture.
        /// </summary>
        public static float parseToFloat(this IDataReader reader, string key,float valorDefault=0)
        {
            float resultado = valorDefault;
            try
            {
                string valor = reader[key].ToString();
                float parsed;
                if (float.TryParse(valor, out parsed))
                    resultado = parsed;
            }
            catch (Exception)
            {
                
            }
            return resultado;
        }


        /// <summary>
        /// NaN and infinities give "0"; other values are rounded to numberDecimals and printed with
        /// the current culture, so 3.14159 becomes "3.14" or "3,14" depending on the decimal
        /// separator.
        /// </summary>
        public static string parseToFloatRound(this float value, int numberDecimals=2)
        {         
            string resultado = "0";
                if (!(float.IsInfinity(value) || float.IsNaN(value)))
                {
                    resultado = ((float)Math.Round(value,numberDecimals)).ToString();
                }                          
            return resultado;
        }


        /// <summary>
        /// Any nonzero integer counts as true; text that is not an integer, such as "true" or a
        /// null, gives valorDefault.
        /// </summary>
        public static bool parseToBool(this IDataReader reader, string key, bool valorDefault=false)
        {
            bool resultado = valorDefault;
            try
            {
                string valor = reader[key].ToString();
                int number = 0;
                if (int.TryParse(valor,out number))
                    resultado = number==0? false: true;

            }
            catch (Exception)
            {
                
            }
            return resultado;
        }


        /// <summary>
        /// Text "0" and any exception return DateTime.MinValue; a failed TryParse also leaves that
        /// value, because its out parameter is reset to the default DateTime.
        /// </summary>
        public static DateTime parseToDate(this IDataReader reader, string key)
        {
            DateTime resultado = DateTime.MinValue;
            try
            {

                string valor = reader[key].ToString();
                if (!valor.Equals("0"))
                {
                    DateTime.TryParse(valor, out resultado);
                }
            }
            catch (Exception)
            {
            }
            return resultado;
        }

        /// <summary>
        /// The 9:00 default survives only when the text is "0" or reading throws; text that fails
        /// TryParse resets the out parameter to TimeSpan.Zero.
        /// </summary>
        public static TimeSpan parseToTimeSpan(this IDataReader reader, string key)
        {
            TimeSpan resultado = new TimeSpan(9, 0, 0);
            try
            {

                string valor = reader[key].ToString();
                if (!valor.Equals("0"))
                {
                    TimeSpan.TryParse(valor, out resultado);
                }
            }
            catch (Exception)
            {
            }
            return resultado;
        }

        /// <summary>
        /// Adds only the Hours, Minutes and Seconds components, so days and milliseconds in time
        /// are dropped: 1.02:30:00 adds two and a half hours.
        /// </summary>
        public static DateTime addTimeSpan(this DateTime date, TimeSpan time) {
                    date = date.AddHours(time.Hours);
                    date = date.AddMinutes(time.Minutes);
                    date = date.AddSeconds(time.Seconds);
            return date;
        }

        /// <summary>
        /// The trailing zeros are literal, so milliseconds always print as 000, and / and : are
        /// replaced by the current culture's date and time separators.
        /// </summary>
        public static string toFormatSAE(this DateTime date)
        {
            string resultado = date.ToString("dd/MM/yyyy HH:mm:ss.000");
            return resultado;
        }

        /// <summary>
        /// Strips the time by printing and reparsing the short date in the current culture, which
        /// leaves midnight; if the reparse fails, the out parameter has already set date to
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime SetTimeStart(this DateTime date) {
            string fecha = date.ToShortDateString();
            if (DateTime.TryParse(fecha, out date))
            {
                date = addTimeSpan(date, new TimeSpan(0,0,0));
            }
            return date;
        }

        /// <summary>
        /// Uses the same round trip as SetTimeStart but lands on 23:59:59 with zero milliseconds,
        /// so a time such as 23:59:59.5 compares greater.
        /// </summary>
        public static DateTime SetTimeEnd(this DateTime date)
        {
            string fecha = date.ToShortDateString();
            if (DateTime.TryParse(fecha, out date))
            {
                date = addTimeSpan(date, new TimeSpan(23, 59, 59));
            }
            return date;
        }

        /// <summary>
        /// Left-pads with spaces up to max characters: "12" with max 5 becomes "   12"; longer keys
        /// come back unchanged, and a null key throws.
        /// </summary>
        public static string setFormatClaveSae(string clave, int max = 20) {
            for (int i = clave.Length; i < max; i++)
            {
                clave = " " + clave;
            }
            return clave;
        }

        /// <summary>
        /// An unknown property makes GetProperty return null, so GetValue throws; that exception
        /// and any getter exception are written to the console, and the empty string is returned
        /// instead of null.
        /// </summary>
        public static Object GetPropValue(Object src, string propName)
        {
            string valorDefault ="";
            try
            {
               return    src.GetType().GetProperty(propName).GetValue(src, null);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e); 
            }
            return valorDefault;
            
        } 

        /// <summary>
        /// Steps back one month before taking the first day at midnight, so any day in January
        /// yields December 1 of the previous year.
        /// </summary>
        public static DateTime previousMonthStar(this DateTime today)
        {
            // Go back 1 month
            today = today.AddMonths(-1);

            DateTime start = new DateTime(today.Year, today.Month, 1, 0, 0, 0);

            return start;
        }
        /// <summary>
        /// DaysInMonth picks the last day of the previous month, so in March of a leap year the
        /// result is February 29 at 23:59:59.
        /// </summary>
        public static DateTime previousMonthEnd(this DateTime today)
        {
            // Go back 1 month
            today = today.AddMonths(-1);

            DateTime end = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month), 23, 59, 59);

            return end;
        }

    }
}
