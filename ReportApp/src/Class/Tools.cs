/*
 * Static helpers for Persian-calendar dates in eight-digit yyyyMMdd form, text normalising,
 * integer checks and trimming all-zero fractions from decimals. GenPersianDateString and
 * GenGreDate convert between DateTime and that form, and getStringToDate adds slashes to it. Both
 * FixDecimalProperties overloads use reflection to run fixDecNumber over each decimal property in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ReportApp.Class
{
    public static class Tools
    {
        public static String FixText(this String text)
        {
            // Swaps ی for ي before trimming; a null text throws on Replace.
            return text.Replace("ی", "ي").Trim();
        }

        public static String GenPersianDateString(DateTime? date)
        {
            if (date != null)
            {
                PersianCalendar pc = new PersianCalendar();
                string year = pc.GetYear(date.Value).ToString();
                string month = pc.GetMonth(date.Value).ToString();
                string day = pc.GetDayOfMonth(date.Value).ToString();
                // Month and day are padded to two digits so a four-digit year gives eight
                // characters, e.g. year 1402, month 3, day 7 becomes "14020307".
                if (month.Length < 2)
                    month = month.Insert(0, "0");
                if (day.Length < 2)
                    day = day.Insert(0, "0");
                return year + month + day;
            }
            return null;
        }

        public static TSelf FixDecimalProperties<TSelf>(this TSelf input)
        {
            // Only properties typed exactly decimal are touched, not decimal?; one without a
            // public setter makes SetValue throw.
            var prop = input.GetType().GetProperties().Where(p => p.PropertyType == typeof(decimal));
            foreach (var item in prop)
            {
                decimal value = (decimal)item.GetValue(input);
                item.SetValue(input, value.fixDecNumber());
            }

            return input;
        }

        public static bool isNumeric(this String text)
        {
            int number;
            // Only whole numbers in Int32 range pass, so "1.5" and "3000000000" give false.
            var result = Int32.TryParse(text, out number);
            return result;
        }

        public static string getStringToDate(this string _dt)
        {
            var Sep = "/";
            string Result = "";
            if (_dt == null || _dt == "")
            {
                Result = "";
            }
            else
            {
                // Needs at least eight characters, e.g. "14020307" becomes "1402/03/07"; shorter
                // input throws.
                Result = _dt.Substring(0, 4) + Sep + _dt.Substring(4, 2) + Sep + _dt.Substring(6, 2);
            }
            return Result;
        }

        public static List<TSelf> FixDecimalProperties<TSelf>(this List<TSelf> input)
        {
            foreach (TSelf item1 in input)
            {
                var prop = item1.GetType().GetProperties().Where(p => p.PropertyType == typeof(decimal));
                foreach (var item in prop)
                {
                    decimal value = (decimal)item.GetValue(item1);
                    item.SetValue(item1, value.fixDecNumber());
                }
            }

            return input;
        }

        public static decimal fixDecNumber(this decimal decNubmer)
        {
            // Splits the culture-formatted text on '.', so 12.00 gives "12" and "00", the fraction
            // parses to 0 and 12 comes back; 12.50 is kept, and under a ',' culture nothing
            // splits.
            var number = decNubmer.ToString().Split('.');
            if (number.Length > 1 && Convert.ToInt32(number[1]) <= 0)
                return Convert.ToDecimal(number[0]);
            return decNubmer;
        }
        public static DateTime GenGreDate(string date)
        {
            var PC = new PersianCalendar();
            // Accepts the eight digits with or without slashes and returns midnight of that
            // Persian day as a DateTime.
            date = date.Replace("/", "");
            int Year = Convert.ToInt32(date.Substring(0, 4));
            int Month = Convert.ToInt32(date.Substring(4, 2));
            int Day = Convert.ToInt32(date.Substring(6, 2));

            return PC.ToDateTime(Year, Month, Day, 0, 0, 0, 0);
        }
    }
}
