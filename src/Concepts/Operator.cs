/*
 * Holds a person's contact data (name, address, phone, e-mail, note, firm or school,
 * specialization and a default flag) under a string ID and an int record ID, and is the base type
 * for Patient. ExpandableObjectConverter lets a property grid unfold an Operator into its
 * properties. Both the display text and the sort order come from Name.ToString, so Name must be
 * set before either is used.
 */
using System;
using System.ComponentModel;
using VelveNix.BusinessLogic.Interfaces;

namespace VelveNix.BusinessLogic.Concepts
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Operator: IContactInfo, IComparable
    {
        #region Members
        private String _ID = "";
        private int _recID;
        /// <summary>
        /// Unlike the string fields, _name and _address have no initializer. The parameterless and
        /// ID-only constructors create them, while the full constructor leaves them null when
        /// passed null.
        /// </summary>
        private Name _name;
        private Address _address;
        private String _email = "";
        private String _note = "";
        private String _phone = "";
        private String _firmSchool = "";
        private String _specialization = "";
        private bool _default;
        #endregion

        #region Constructors
        /// <summary>
        /// Each null argument leaves its field at the initializer, so string properties stay empty
        /// strings. recID is copied as is.
        /// </summary>
        public Operator(int recID, String ID, Name name, Address address, String firmSchool, String phone, String email, String note, String specialization)
        {
            _recID = recID;
            if (name != null)	_name = name;
            if (address != null) _address = address;
            if (phone != null) _phone  = phone;
            if (ID != null) _ID  = ID;
            if (firmSchool != null) _firmSchool  = firmSchool;

            if (phone != null) _phone = phone;
            if (email != null) _email = email;
            if (note != null) _note = note;
            if (specialization != null) _specialization = specialization;
        }
        public Operator(String ID)
        {
            _ID = ID;
            _address = new Address();
            _name = new Name();
        }

        public Operator() 
        {
            _address = new Address();
            _name = new Name();
        }
        #endregion

        #region Properties
        public int RecID
        {
            get { return _recID; }
            set { _recID = value; }
        }

        public String ID
        {
            set { _ID = value; }
            get { return _ID; }
        }

        public Name Name
        {
            get { return _name; }
            set { _name = value; }
        }

         public Address Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public String PhoneNumber
        {
            get { return _phone; }
            set { _phone = value; }
        }

        public String FirmSchool
        {
            get { return _firmSchool; }
            set { _firmSchool = value; }
        }

        public String Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public String Note
        {
            get { return _note; }
            set { _note = value; }
        }

        public String Specialization
        {
            get { return _specialization; }
            set { _specialization = value; }
        }

        public bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Throws NullReferenceException when Name is null.
        /// </summary>
        public override string ToString()
        {
            return _name.ToString();
        }
        #endregion

        #region Comparable
        /// <summary>
        /// Orders by the Name display text with culture-sensitive String.CompareTo, so the first
        /// name leads: "Anna Berg" sorts before "Bo Ek". Title and ID play no part, and a null or
        /// non-Operator argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object right)
        {
            if (!(right is Operator)) throw new ArgumentException("Argument is not an Operator", "right");

            Operator rightOperator = right as Operator;
            return this.Name.ToString().CompareTo(rightOperator.Name.ToString());
        }
        #endregion
    }
}
