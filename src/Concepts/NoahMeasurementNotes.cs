/*
 * Holds descriptive notes for a measurement: device make and model, serial number, test method,
 * reliability and last calibration date. Each text value is paired with a separate length field.
 * Lengths start at the sentinel -32767 and the strings start empty. Nothing keeps a string and its
 * length consistent, so callers set both.
 */
namespace VelveNix.BusinessLogic.Concepts
{
    public class NoahMeasurementNotes
    {
        /// <summary>
        /// Marks a length as undefined. It is distinct from 0, which would mean a real empty value.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;

        private short _lenMakeModel = NOAH_UNDEF_INT;
        private short _lenSerialNo = NOAH_UNDEF_INT;
        private short _lenTestMethod = NOAH_UNDEF_INT;

        private short _lenTestReliability = NOAH_UNDEF_INT;

        private string _makeModel = "";
        private string _serialNo = "";
        private string _testMethod = "";

        private string _testReliability = "";

        /// <summary>
        /// Each instance gets its own NoahDateAndTime, so this property is non-null until a caller
        /// assigns null through the setter.
        /// </summary>
        private NoahDateAndTime _dateOfLastCalibration = new NoahDateAndTime();

        public NoahMeasurementNotes()
        {

        }


        /// <summary>
        /// The setter stores the given object reference without copying it, so later changes to
        /// that object show through here.
        /// </summary>
        public NoahDateAndTime DateOfLastCalibration { get => _dateOfLastCalibration; set => _dateOfLastCalibration = value; }
        public short LenMakeModel { get => _lenMakeModel; set => _lenMakeModel = value; }
        public string TestReliability { get => _testReliability; set => _testReliability = value; }
        public string TestMethod { get => _testMethod; set => _testMethod = value; }
        public string SerialNo { get => _serialNo; set => _serialNo = value; }
        public string MakeModel { get => _makeModel; set => _makeModel = value; }
        public short LenTestReliability { get => _lenTestReliability; set => _lenTestReliability = value; }
        public short LenTestMethod { get => _lenTestMethod; set => _lenTestMethod = value; }
        public short LenSerialNo { get => _lenSerialNo; set => _lenSerialNo = value; }
    }
}
