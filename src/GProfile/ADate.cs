using System;

namespace GProfile
{
    /// <summary>
    /// A point in time kept in the registry as "year-month-day-hour-minute-second" without
    /// padding, e.g. "2009-10-19-14-5-9".
    /// </summary>
    public class ADate
    {
        public DateTime Date = new DateTime(1970, 1, 1);

        /// <summary>
        /// A value that does not parse leaves the date as it was.
        /// </summary>
        public void FromString(string s)
        {
            try
            {
                string[] p = s.Split('-');
                Date = new DateTime(Convert.ToInt32(p[0]), Convert.ToInt32(p[1]), Convert.ToInt32(p[2]),
                    Convert.ToInt32(p[3]), Convert.ToInt32(p[4]), Convert.ToInt32(p[5]));
            }
            catch
            {
            }
        }

        public override string ToString()
        {
            return Date.Year + "-" + Date.Month + "-" + Date.Day + "-" + Date.Hour + "-" + Date.Minute + "-" + Date.Second;
        }
    }
}
