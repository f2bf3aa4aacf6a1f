/*
 * Extends the operator contact record with birth date, sex, job and department for a tested
 * person. It computes the person's age in whole years and builds localized title strings from ID,
 * name and age. The title builders look up two text items through LanguageManager and call
 * CalculateAge, so their age part depends on BirthDate. Patients sort by name text through their
 * own CompareTo.
 */
using System;
using System.ComponentModel;
using VelveNix.BusinessLogic.Interfaces;

namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// En patient, persont som genomfört ett test.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Patient: Operator, IComparable
    {
        #region Members
        /// <summary>
        /// Defaults to the current time when no birth date is given, so CalculateAge returns 0 for
        /// such a patient.
        /// </summary>
        DateTime _birthDate = DateTime.Now;
        string _sex = "";
        string _job = "";
        private String _department = "";
        string[] test = new string[2];
        #endregion

        #region Constructors
        /// <summary>
        /// Passes null as specialization, so the inherited Specialization stays an empty string.
        /// birthDate is stored unconditionally, while a null sex, job or department keeps its empty
        /// default.
        /// </summary>
        public Patient(int recID, String ID, String sex, DateTime birthDate, Name name, Address address, String phone, String email, String note, String job, String firmSchool, String department)
            : base(recID, ID, name, address, firmSchool, phone, email, note, null)
        {

            _birthDate = birthDate;
            if (sex != null) _sex = sex;
            if (department != null) _department = department;
            if (job != null) _job = job;
        }
        /// <summary>
        /// Goes through Operator(String), which creates an empty Name and Address.
        /// </summary>
        public Patient(String ID): base(ID)
        {
        }

        public Patient() : base() { }
        #endregion

        #region Properties
        public string Sex
        {
            get 
            {
                if (_sex != null)
                    return _sex;
                else
                    return "";
            }
            set { _sex = value; }
        }

        public DateTime BirthDate
        {
            get { return _birthDate; }
            set { _birthDate = value; }
        }
        public String Department
        {
            get { return _department; }
            set { _department = value; }
        }
        public String Job
        {
            get { return _job; }
            set { _job = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Subtracts the years, then takes one off if this year's birthday is still ahead. For
        /// example, with a birthday on day 15 of month 6 and a year gap of 24, day 14 of month 6
        /// gives 23 and day 15 gives 24. A birthday on day 29 of month 2 counts only from the first
        /// of month 3 in non-leap years. Uses the local date.
        /// </summary>
        public int CalculateAge()
        {
            DateTime now = DateTime.Today; // today

            int age = now.Year - _birthDate.Year; // calculation of age in years

            // Account for not having the birthday. It is possible to have the same
            // day and month and 117 years difference according to Guiness Book of Records
            if (now.Month < _birthDate.Month ||
                now.Month == _birthDate.Month &&
                now.Day < _birthDate.Day)
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// Generates a information string about the supplied Patient
        /// </summary>
        /// <param name="p">Patient</param>
        /// <returns></returns>
        public static String GetFormattedPatientNameStringForFormTitle(Patient p)
        {
            // A null patient gives an empty string; otherwise p.Name must be non-null. The output
            // has the shape "ID: <id>  -  <item 42>: <names> - <item 38>: <age>". Each null or
            // blank name part is skipped, and every kept part gets one leading space.
            if (p != null)
            {
                String s = "ID: " + p.ID + "  -  " + LanguageManager.GetInstance.GetItem(42) + ":";

                if (p.Name.FirstName != null && p.Name.FirstName.Trim() != "")
                {
                    s += " " + p.Name.FirstName;
                }

                if (p.Name.MiddleName != null && p.Name.MiddleName.Trim() != "")
                {
                    s += " " + p.Name.MiddleName;
                }

                if (p.Name.LastName != null && p.Name.LastName.Trim() != "")
                {
                    s += " " + p.Name.LastName;
                }

                s += " - " + LanguageManager.GetInstance.GetItem(38) + ": " + p.CalculateAge().ToString();

                return s;
            }
            return "";
        }
        /// <summary>
        /// Same as the method above, except the ID prefix is left out, so the string starts with
        /// localized item 42.
        /// </summary>
        public static String GetFormatted_SAFE_PatientNameStringForFormTitle(Patient p)
        {
            if (p != null)
            {
                String s = LanguageManager.GetInstance.GetItem(42) + ":";

                if (p.Name.FirstName != null && p.Name.FirstName.Trim() != "")
                {
                    s += " " + p.Name.FirstName;
                }

                if (p.Name.MiddleName != null && p.Name.MiddleName.Trim() != "")
                {
                    s += " " + p.Name.MiddleName;
                }

                if (p.Name.LastName != null && p.Name.LastName.Trim() != "")
                {
                    s += " " + p.Name.LastName;
                }

                s += " - " + LanguageManager.GetInstance.GetItem(38) + ": " + p.CalculateAge().ToString();

                return s;
            }
            return "";
        }

        #endregion

        #region Overrides
        public override string ToString()
        {
            return this.Name.ToString();
        }
        #endregion

        #region Comparable
        /// <summary>
        /// new hides Operator.CompareTo. Because Patient lists IComparable again, calls through the
        /// interface on a Patient reach this method. A null argument, or any argument that is not a
        /// Patient (including a plain Operator), throws ArgumentException.
        /// </summary>
        public new int CompareTo(object right)
        {
            if (!(right is Patient)) throw new ArgumentException("Argument is not a Patient", "right");

            Patient rightPatient = right as Patient;
            return this.Name.ToString().CompareTo(rightPatient.Name.ToString());
        }
        #endregion
    }
}
