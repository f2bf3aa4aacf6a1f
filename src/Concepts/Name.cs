/*
 * Stores a person's name as four strings and formats it for display as first, middle and last name
 * joined by single spaces.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// Name of a person
    /// </summary>
    public class Name
    {
        #region Members
        /// <summary>
        /// All four parts start as empty strings. Only the four-argument constructor or the setters
        /// can make them null.
        /// </summary>
        private String _title = "";
        private String _firstname = "";
        private String _middlename = "";
        private String _lastname = "";
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the arguments as given, nulls included. A null first name then formats as nothing
        /// in ToString, so the output starts with a space, e.g. " Last".
        /// </summary>
        public Name(String title, String firstname, String middlename, String lastname)
        {
            _title = title;
            _firstname = firstname;
            _middlename = middlename;
            _lastname = lastname;
        }

        public Name() { }
        #endregion

        #region Properties
        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public String FirstName
        {
            get { return _firstname; }
            set { _firstname = value; }
        }

        public String MiddleName
        {
            get { return _middlename; }
            set { _middlename = value; }
        }

        public String LastName
        {
            get { return _lastname; }
            set { _lastname = value; }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Title is left out of the output. A null or blank middle name is skipped and gives
        /// "First Last".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_middlename))
                return string.Format("{0} {1} {2}", _firstname, _middlename, _lastname);
            return string.Format("{0} {1}", _firstname, _lastname);
        }
        #endregion
    }
}
