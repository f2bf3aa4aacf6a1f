/*
 * Holds a date-time value and its time differential as raw strings, together with separate length
 * fields for each. Nothing parses the strings or keeps the lengths in step with them.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    public class NoahDateAndTime
    {
        /// <summary>
        /// These lengths default to 0, not to the -32767 sentinel used by the other record classes.
        /// </summary>
        private short _lenDateAndTime;
        private short _lenTimeDifferential;

        /// <summary>
        /// The strings start empty rather than null, and are stored as given, with no format check.
        /// </summary>
        private string _dateTime = "";
        private string _timeDifferential = "";

        public NoahDateAndTime()
        {

        }


        public short LenDateAndTime
        {
            get { return _lenDateAndTime; }
            set { _lenDateAndTime = value; }
        }
        public String TimeDifferential
        {
            get { return _timeDifferential; }
            set { _timeDifferential = value; }
        }
        public string DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }
        public short LenTimeDifferential
        {
            get { return _lenTimeDifferential; }
            set { _lenTimeDifferential = value; }
        }
    }
}
