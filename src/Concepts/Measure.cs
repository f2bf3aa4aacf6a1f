/*
 * Holds one test record's header data (time, patient, operator, test notes and instrument details)
 * as plain get/set state, and builds the parameterized SQL INSERT text for storing a record in a
 * per-type table. GetInsertString reads no instance state. The caller picks the table by name,
 * gets back the statement, and must bind a value for every @ placeholder in it. Patient and
 * Operator start as fresh objects, so their members can be read before anything is assigned.
 * Instances sort by ID alone through CompareTo.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// Implements the non-generic IComparable, so sorting a list of Measure objects orders them by
    /// ID (see CompareTo).
    /// </summary>
    public class Measure : IComparable
    {
        #region Fields
        private DateTime _dateAndTime;
        private int _id;
        private MeasureTypes _type;
        private bool _shadow;
        private int _status;

        /// <summary>
        /// These are created eagerly, so Patient and Operator are never null on a new Measure. They
        /// become null only if a caller assigns null through the properties.
        /// </summary>
        private Patient _patient = new Patient();
        private Operator _operator = new Operator();

        private String _testMethod = "";
        private String _testReliability = "";
        
        /// <summary>
        /// Three slots, all null until filled. AutoTestInfo hands out this same array, so a caller
        /// that writes into its elements changes this Measure's data.
        /// </summary>
        private String[] _autoTestInfo = new string[3];
        
        private String _notes = "";
        private String _firmSchool = "";
        private String _department = "";
        
        /// <summary>
        /// Stays -1 until PatientAge is set. It is kept apart from Patient and is not recalculated
        /// from the patient's birth date here.
        /// </summary>
        private int _patientAge = -1;
        
        private String _operatorPhone = "";
        private String _operatorName = "";
        private String _operatorStreet = "";
        private String _operatorPostalCode = "";
        
        private String _operatorCountry = "";
        private String _operatorCity = "";
        private String _operatorClinic = "";
        
        private String _instrumentType = "";
        private String _instrumentSerialNumber = "";
        /// <summary>
        /// Exposed as InstrumentCalibrationDate. Like the other text fields, it starts as an empty
        /// string rather than null.
        /// </summary>
        private String _instrumentCalibrationData = "";
        #endregion

        #region Constructors
        /// <summary>
        /// This is the only constructor that sets the time and the shadow flag. The other two leave
        /// _dateAndTime at DateTime.MinValue and _shadow false.
        /// </summary>
        public Measure(int id, DateTime dateAndTime, bool shadow, MeasureTypes type)
        {
            this._id = id;
            this._dateAndTime = dateAndTime;
            this._shadow = shadow;
            this._type = type; 
        }

        public Measure(int id, MeasureTypes type)
        {
            this._id = id;
            this._type = type;
        }

        /// <summary>
        /// Leaves _id at 0, so instances built this way all compare equal under CompareTo until ID
        /// is set.
        /// </summary>
        public Measure(MeasureTypes type)
        {
            this._type = type;
        }
        #endregion

        /// <summary>
        /// Returns an INSERT statement whose table name is the type argument itself. Only
        /// "Tympanogram" and "Audiogram" match, by exact case-sensitive comparison. Any other
        /// string, including null, returns an empty string, so callers must check for that before
        /// executing.
        /// </summary>
        public string GetInsertString(string type)
        {
            #region Initial Insert-String
            // Init and InitValue are parallel lists: the Nth column name pairs with the Nth @
            // parameter. A column added to one must be added at the same position in the other, or
            // the VALUES list will no longer line up with the column list.
            string Init = "dateYear,dateMonth,dateDay,timeHour,timeMinute,timeSecond,patientRecID,patientID,patientAge,operatorID,operatorName,operatorPhone,operatorStreet,operatorCity,operatorPostalCode,operatorCountry,operatorClinic,testMethod,testReliability,notes,measureType,firmSchool,department,customFieldData,anamneseData";
            string InitValue = "@dateYear,@dateMonth,@dateDay,@timeHour,@timeMinute,@timeSecond,@patientRecID,@patientID,@patientAge,@operatorID,@operatorName,@operatorPhone,@operatorStreet,@operatorCity,@operatorPostalCode,@operatorCountry,@operatorClinic,@testMethod,@testReliability,@notes,@measureType,@firmSchool,@department,@customFieldData,@anamneseData";
            string InsertStr = "";
            #endregion

            // Each branch runs only on an exact match, so the table name placed in the statement
            // is always the literal that matched.
            if (type == "Tympanogram")
            {
                #region Tympanogram INSERT statement
                // Appends five Tympanogram-only columns after the shared ones, each paired with a
                // placeholder in the same position.
                InsertStr = "INSERT INTO " + type + " ("+ Init +",TTYPE,SERIAL_NUMBER,CALIBRATION_DATE,hasBLOB,data) VALUES ("+ InitValue +",@TTYPE,@SERIAL_NUMBER,@CALIBRATION_DATE,@hasBLOB,@data)";
                #endregion
            }
            else if (type == "Audiogram")
            {
                #region Audiogram INSERT statement
                // After the shared columns come six header columns, then eight groups of 22
                // threshold columns: plain, _STATUS, MASK_, MASK_..._STATUS, BONE_,
                // BONE_..._STATUS, BONE_MASK_ and BONE_MASK_..._STATUS. Each group lists L at 125,
                // 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000 and 8000, then R at the same
                // 11 values, giving 2 × 11 = 22 columns. The placeholders follow the same order.
                InsertStr = "INSERT INTO " + type + " ("+Init+",ATYPE,SERIAL_NUMBER,CALIBRATION_DATE,hasBLOB,data,privateData,L125,L250,L500,L750,L1000,L1500,L2000,L3000,L4000,L6000,L8000,R125,R250,R500,R750,R1000,R1500,R2000,R3000,R4000,R6000,R8000,L125_STATUS,L250_STATUS,L500_STATUS,L750_STATUS,L1000_STATUS,L1500_STATUS,L2000_STATUS,L3000_STATUS,L4000_STATUS,L6000_STATUS,L8000_STATUS,R125_STATUS,R250_STATUS,R500_STATUS,R750_STATUS,R1000_STATUS,R1500_STATUS,R2000_STATUS,R3000_STATUS,R4000_STATUS,R6000_STATUS,R8000_STATUS,MASK_L125,MASK_L250,MASK_L500,MASK_L750,MASK_L1000,MASK_L1500,MASK_L2000,MASK_L3000,MASK_L4000,MASK_L6000,MASK_L8000,MASK_R125,MASK_R250,MASK_R500,MASK_R750,MASK_R1000,MASK_R1500,MASK_R2000,MASK_R3000,MASK_R4000,MASK_R6000,MASK_R8000,MASK_L125_STATUS,MASK_L250_STATUS,MASK_L500_STATUS,MASK_L750_STATUS,MASK_L1000_STATUS,MASK_L1500_STATUS,MASK_L2000_STATUS,MASK_L3000_STATUS,MASK_L4000_STATUS,MASK_L6000_STATUS,MASK_L8000_STATUS,MASK_R125_STATUS,MASK_R250_STATUS,MASK_R500_STATUS,MASK_R750_STATUS,MASK_R1000_STATUS,MASK_R1500_STATUS,MASK_R2000_STATUS,MASK_R3000_STATUS,MASK_R4000_STATUS,MASK_R6000_STATUS,MASK_R8000_STATUS,BONE_L125,BONE_L250,BONE_L500,BONE_L750,BONE_L1000,BONE_L1500,BONE_L2000,BONE_L3000,BONE_L4000,BONE_L6000,BONE_L8000,BONE_R125,BONE_R250,BONE_R500,BONE_R750,BONE_R1000,BONE_R1500,BONE_R2000,BONE_R3000,BONE_R4000,BONE_R6000,BONE_R8000,BONE_L125_STATUS,BONE_L250_STATUS,BONE_L500_STATUS,BONE_L750_STATUS,BONE_L1000_STATUS,BONE_L1500_STATUS,BONE_L2000_STATUS,BONE_L3000_STATUS,BONE_L4000_STATUS,BONE_L6000_STATUS,BONE_L8000_STATUS,BONE_R125_STATUS,BONE_R250_STATUS,BONE_R500_STATUS,BONE_R750_STATUS,BONE_R1000_STATUS,BONE_R1500_STATUS,BONE_R2000_STATUS,BONE_R3000_STATUS,BONE_R4000_STATUS,BONE_R6000_STATUS,BONE_R8000_STATUS,BONE_MASK_L125,BONE_MASK_L250,BONE_MASK_L500,BONE_MASK_L750,BONE_MASK_L1000,BONE_MASK_L1500,BONE_MASK_L2000,BONE_MASK_L3000,BONE_MASK_L4000,BONE_MASK_L6000,BONE_MASK_L8000,BONE_MASK_R125,BONE_MASK_R250,BONE_MASK_R500,BONE_MASK_R750,BONE_MASK_R1000,BONE_MASK_R1500,BONE_MASK_R2000,BONE_MASK_R3000,BONE_MASK_R4000,BONE_MASK_R6000,BONE_MASK_R8000,BONE_MASK_L125_STATUS,BONE_MASK_L250_STATUS,BONE_MASK_L500_STATUS,BONE_MASK_L750_STATUS,BONE_MASK_L1000_STATUS,BONE_MASK_L1500_STATUS,BONE_MASK_L2000_STATUS,BONE_MASK_L3000_STATUS,BONE_MASK_L4000_STATUS,BONE_MASK_L6000_STATUS,BONE_MASK_L8000_STATUS,BONE_MASK_R125_STATUS,BONE_MASK_R250_STATUS,BONE_MASK_R500_STATUS,BONE_MASK_R750_STATUS,BONE_MASK_R1000_STATUS,BONE_MASK_R1500_STATUS,BONE_MASK_R2000_STATUS,BONE_MASK_R3000_STATUS,BONE_MASK_R4000_STATUS,BONE_MASK_R6000_STATUS,BONE_MASK_R8000_STATUS) VALUES ("+ InitValue + ",@ATTYPE,@SERIAL_NUMBER,@CALIBRATION_DATE,@hasBLOB,@data,@privateData,@L125,@L250,@L500,@L750,@L1000,@L1500,@L2000,@L3000,@L4000,@L6000,@L8000,@R125,@R250,@R500,@R750,@R1000,@R1500,@R2000,@R3000,@R4000,@R6000,@R8000,@L125_STATUS,@L250_STATUS,@L500_STATUS,@L750_STATUS,@L1000_STATUS,@L1500_STATUS,@L2000_STATUS,@L3000_STATUS,@L4000_STATUS,@L6000_STATUS,@L8000_STATUS,@R125_STATUS,@R250_STATUS,@R500_STATUS,@R750_STATUS,@R1000_STATUS,@R1500_STATUS,@R2000_STATUS,@R3000_STATUS,@R4000_STATUS,@R6000_STATUS,@R8000_STATUS,@MASK_L125,@MASK_L250,@MASK_L500,@MASK_L750,@MASK_L1000,@MASK_L1500,@MASK_L2000,@MASK_L3000,@MASK_L4000,@MASK_L6000,@MASK_L8000,@MASK_R125,@MASK_R250,@MASK_R500,@MASK_R750,@MASK_R1000,@MASK_R1500,@MASK_R2000,@MASK_R3000,@MASK_R4000,@MASK_R6000,@MASK_R8000,@MASK_L125_STATUS,@MASK_L250_STATUS,@MASK_L500_STATUS,@MASK_L750_STATUS,@MASK_L1000_STATUS,@MASK_L1500_STATUS,@MASK_L2000_STATUS,@MASK_L3000_STATUS,@MASK_L4000_STATUS,@MASK_L6000_STATUS,@MASK_L8000_STATUS,@MASK_R125_STATUS,@MASK_R250_STATUS,@MASK_R500_STATUS,@MASK_R750_STATUS,@MASK_R1000_STATUS,@MASK_R1500_STATUS,@MASK_R2000_STATUS,@MASK_R3000_STATUS,@MASK_R4000_STATUS,@MASK_R6000_STATUS,@MASK_R8000_STATUS,@BONE_L125,@BONE_L250,@BONE_L500,@BONE_L750,@BONE_L1000,@BONE_L1500,@BONE_L2000,@BONE_L3000,@BONE_L4000,@BONE_L6000,@BONE_L8000,@BONE_R125,@BONE_R250,@BONE_R500,@BONE_R750,@BONE_R1000,@BONE_R1500,@BONE_R2000,@BONE_R3000,@BONE_R4000,@BONE_R6000,@BONE_R8000,@BONE_L125_STATUS,@BONE_L250_STATUS,@BONE_L500_STATUS,@BONE_L750_STATUS,@BONE_L1000_STATUS,@BONE_L1500_STATUS,@BONE_L2000_STATUS,@BONE_L3000_STATUS,@BONE_L4000_STATUS,@BONE_L6000_STATUS,@BONE_L8000_STATUS,@BONE_R125_STATUS,@BONE_R250_STATUS,@BONE_R500_STATUS,@BONE_R750_STATUS,@BONE_R1000_STATUS,@BONE_R1500_STATUS,@BONE_R2000_STATUS,@BONE_R3000_STATUS,@BONE_R4000_STATUS,@BONE_R6000_STATUS,@BONE_R8000_STATUS,@BONE_MASK_L125,@BONE_MASK_L250,@BONE_MASK_L500,@BONE_MASK_L750,@BONE_MASK_L1000,@BONE_MASK_L1500,@BONE_MASK_L2000,@BONE_MASK_L3000,@BONE_MASK_L4000,@BONE_MASK_L6000,@BONE_MASK_L8000,@BONE_MASK_R125,@BONE_MASK_R250,@BONE_MASK_R500,@BONE_MASK_R750,@BONE_MASK_R1000,@BONE_MASK_R1500,@BONE_MASK_R2000,@BONE_MASK_R3000,@BONE_MASK_R4000,@BONE_MASK_R6000,@BONE_MASK_R8000,@BONE_MASK_L125_STATUS,@BONE_MASK_L250_STATUS,@BONE_MASK_L500_STATUS,@BONE_MASK_L750_STATUS,@BONE_MASK_L1000_STATUS,@BONE_MASK_L1500_STATUS,@BONE_MASK_L2000_STATUS,@BONE_MASK_L3000_STATUS,@BONE_MASK_L4000_STATUS,@BONE_MASK_L6000_STATUS,@BONE_MASK_L8000_STATUS,@BONE_MASK_R125_STATUS,@BONE_MASK_R250_STATUS,@BONE_MASK_R500_STATUS,@BONE_MASK_R750_STATUS,@BONE_MASK_R1000_STATUS,@BONE_MASK_R1500_STATUS,@BONE_MASK_R2000_STATUS,@BONE_MASK_R3000_STATUS,@BONE_MASK_R4000_STATUS,@BONE_MASK_R6000_STATUS,@BONE_MASK_R8000_STATUS)";
                #endregion
            }

            return InsertStr;
        }
        

        #region Overrides
        public override string ToString()
        {
            // Joins id, time, shadow flag and type with ", ". For example, id 5 with shadow false
            // gives "5, <time>, False, <type>". The time uses the current culture's default
            // DateTime format.
            return String.Format("{0}, {1}, {2}, {3}", _id, _dateAndTime, _shadow, _type);
        }
        #endregion

        #region Properties
        public bool IsShadow
        {
            get
            {
                return _shadow;
            }
            set
            {
                _shadow = value;
            }
        }
        
        public MeasureTypes Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public DateTime DateAndTime
        {
            get { return _dateAndTime;}
            set { _dateAndTime = value; }
        }

        public Patient Patient
        {
            get { return _patient; }
            set { _patient = value; }
        }

        public Operator Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public String TestMethod
        {
            get { return _testMethod; }
            set { _testMethod = value;}
        }

        public String[] AutoTestInfo
        {
            get { return _autoTestInfo; }
            set { _autoTestInfo = value; }
        }

        public String TestReliability
        {
            get { return _testReliability; }
            set { _testReliability = value;}
        }

        public String Notes
        {
            get { return _notes; }
            set{ _notes = value;}
        }

        public String FirmSchool
        {
            get { return _firmSchool; }
            set { _firmSchool = value; }
        }

        public String Department
        {
            get { return _department; }
            set { _department = value; }
        }

        public int Status
        {
            set { _status = value; }
            get { return _status; }
        }

        public int PatientAge
        {
            get { return _patientAge; }
            set { _patientAge = value; }
        }

        public String OperatorName
        {
            get { return _operatorName;}
            set { _operatorName = value; }
        }

        public String OperatorPhone
        {
            get { return _operatorPhone; }
            set { _operatorPhone = value; }
        }

        public String OperatorStreet
        {
            get { return _operatorStreet; }
            set { _operatorStreet = value; }
        }

        public String OperatorCity
        {
            get { return _operatorCity; }
            set { _operatorCity = value; }
        }

        public String OperatorPostalCode
        {
            get { return _operatorPostalCode; }
            set { _operatorPostalCode = value; }
        }

        public String OperatorCountry
        {
            get { return _operatorCountry; }
            set { _operatorCountry = value;}
        }

        public String OperatorClinic
        {
            get { return _operatorClinic; }
            set { _operatorClinic = value; }
        }
        public String InstrumentType
        {
            get { return _instrumentType; }
            set { _instrumentType = value; }
        }
        public String InstrumentSerialNumber
        {
            get { return _instrumentSerialNumber; }
            set { _instrumentSerialNumber = value; }
        }
        public String InstrumentCalibrationDate
        {
            get { return _instrumentCalibrationData; }
            set { _instrumentCalibrationData = value; }
        }
        #endregion

        #region Comparable
        /// <summary>
        /// Orders only by ID using int comparison; for example, IDs 3 and 7 give a negative result,
        /// and equal IDs give 0 whatever the times. A null argument or any non-Measure throws
        /// ArgumentException, because null is not a Measure.
        /// </summary>
        public int CompareTo(object right)
        {
            if (!(right is Measure)) throw new ArgumentException("Argument is not an Measure", "right");

            // The is-check above guarantees this as-cast is non-null.
            Measure rightMeasure = right as Measure;
            return ID.CompareTo(rightMeasure.ID);
        }
        #endregion
    }
}
