/*
 * A schedule entry with lowercase properties that keep the label, dates, weekdays, text of the
 * meds with labels, and timing values as plain strings and ints.
 */
using System;

namespace JalnoTec.Core.Models
{
    public class TakeMyMedItem
    {
        public int id { set; get; }
        public string label { set; get; }
        public string nDaysStartDate { set; get; }
        public string daysOfWeek { set; get; }
        public string medsWithLabels { set; get; }
        public string time { set; get; }
        public int repeat { set; get; }
        public int state { set; get; }
        public int weekday { set; get; }
        public int month { set; get; }
        public int alertType { set; get; }
        public int day { set; get; }

        public int editable
        {
            get
            {
                // editable is 0 for the four fixed labels Breakfast, Lunch, Dinner and Bed Time
                // and 1 for any other label. The match is exact and case-sensitive, so "lunch"
                // gives 1. label must be non-null, since Equals is called on it.
                if (label.Equals("Breakfast")
                    || label.Equals("Lunch")
                    || label.Equals("Dinner")
                    || label.Equals("Bed Time")
                   )
                {
                    return 0;
                }
                return 1;
            }
        }
    }

}
