/*
 * Holds a date and a serial number, both set once through the constructor.
 */
using System;

namespace IotMessages
{
    public class DateAndSerNum
    {
        public DateTime Date { get; }
        public string SerNum { get; }

        public DateAndSerNum(DateTime date, string serNum)
        {
            Date = date;
            SerNum = serNum;
        }
    }
}
