using System;
using System.Collections.Generic;

namespace Selsarix
{
    /// <summary>
    /// The tax years a new profile can be made for.
    /// </summary>
    public class PersonalYears
    {
        /// <summary>
        /// The five years before this one, this year and the next, oldest first. The main window
        /// offers the last one, next year, as its default.
        /// </summary>
        public static List<string> GetList()
        {
            List<string> lstYears = new List<string>();
            for (int intYear = DateTime.Today.Year - 5; intYear <= DateTime.Today.Year + 1; intYear++)
            {
                lstYears.Add(intYear.ToString());
            }
            return lstYears;
        }
    }
}
