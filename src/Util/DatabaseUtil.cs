/*
 * Formats values as SQL literal text. Strings are wrapped in single quotes with embedded quotes
 * doubled, dates and times use fixed formats, and missing values become Literals.NullString.
 */
using System;
using static MPenChartEditor.Common.Constants;

namespace MPenChartEditor.Util
{
    public static class DatabaseUtil
    {
        #region QuotedString
        public static string QuotedString(this object value)
        {
            if (value == null)
            {
                return Literals.NullString;
            }

            // Doubling each apostrophe keeps it inside the literal: O'Brien becomes 'O''Brien'.
            var valueString = Convert.ToString(value).Replace("'", "''");

            return $"'{valueString}'";
        }

        public static string QuotedStringRtf(object value)
        {
            if (value == null)
            {
                return Literals.NullString;
            }

            //참고: 해당 경우에서는 escape 문자인 역슬래시가 두 번 들어가야 정상적으로 돌아감
            var valueString = Convert.ToString(value).Replace("'", "''").Replace(@"\n", @"\\n");

            return $"'{valueString}'";
        }

        //DateTime(날짜 및 시간의 경우)
        public static string QuotedString(DateTime datetime, bool isTimeIncluded = false)
        {
            // DateTime.MinValue, the default of an unset DateTime, counts as no value.
            if (datetime <= DateTime.MinValue)
            {
                return Literals.NullString;
            }

            // With time included the result looks like '2021-03-05 14:07:09.123'; without it, only
            // the date part is written.
            var value = isTimeIncluded ? datetime.ToString("yyyy-MM-dd HH:mm:ss.fff") : datetime.ToString("yyyy-MM-dd");

            return $"'{value}'";
        }

        //TimeSpan(시간의 경우)
        public static string QuotedString(TimeSpan timeSpan)
        {
            // Only TimeSpan.MinValue counts as no value. A zero TimeSpan is formatted as
            // '00:00:00'.
            if (timeSpan <= TimeSpan.MinValue)
            {
                return Literals.NullString;
            }

            // hh is the hours component only, so whole days are not written: 1 day 2 hours formats
            // as '02:00:00'.
            var value = timeSpan.ToString(@"hh\:mm\:ss");

            return $"'{value}'";
        }

        public static string QuotedString(DateTime? datetime, bool isTimeIncluded = false)
        {
            // A null DateTime? becomes Literals.NullString; otherwise the DateTime overload
            // applies its MinValue check and format.
            return !datetime.HasValue ? Literals.NullString : QuotedString(datetime.Value, isTimeIncluded);
        }
        #endregion
    }
}
