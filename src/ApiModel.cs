/*
 * Carries one test result as plain settable properties: patient details, a recipient dictionary,
 * two SVG canvas strings, per-ear arrays of dB levels held as strings, the test time, and the
 * device, calibration and customer details. The constructor stores each argument in its matching
 * property without checks, so null arguments stay null.
 */
using System.Collections.Generic;

namespace VelveNix.BusinessLogic
{
    public class ApiModel
    {
        public Dictionary<string, string> Recipients { get; set; }
        public string LeftSvgCanvas1String { get; set; }
        public string RightSvgCanvas2String { get; set; }
        public string ChosenLanguage { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientBirthday { get; set; }
        public int PatientAge { get; set; }
        public string PatientEmail { get; set; }
        public string DeviceEmail { get; set; }
        public int CustomerID { get; set; }
        public string[] LeftEarDbLevels { get; set; }
        public string[] RightEarDbLevels { get; set; }
        public string TimeOfTest { get; set; }
        public string SN { get; set; }
        public string Calibrated_By { get; set; }
        public string Audiometer { get; set; }
        public string Calibration_Date { get; set; }
        /// <summary>
        /// Parameter order differs from property order: deviceEmail comes after timeOfTest and
        /// customerId comes last, so positional callers must follow this list, not the property
        /// list.
        /// </summary>
        public ApiModel(
            Dictionary<string, string> recipients,
            string leftSvgCanvas1String,
            string rightSvgCanvas2String,
            string chosenLanguage,
            string patientFirstName,
            string patientLastName,
            string patientBirthday,
            int patientAge,
            string patientEmail,
            string[] LeftEarDbLevels,
            string[] RightEarDbLevels,
            string timeOfTest,
            string deviceEmail,
            string sn,
            string calibrated_by,
            string audiometer,
            string calibration_date,
            int customerId
            )
        {
            Recipients = recipients;
            LeftSvgCanvas1String = leftSvgCanvas1String;
            RightSvgCanvas2String = rightSvgCanvas2String;
            ChosenLanguage = chosenLanguage;
            PatientFirstName = patientFirstName;
            PatientLastName = patientLastName;
            PatientBirthday = patientBirthday;
            PatientAge = patientAge;
            PatientEmail = patientEmail;
            // The parameter has the same name as the property, so this. is needed; without it the
            // parameter would be assigned to itself and the property would stay null.
            this.LeftEarDbLevels = LeftEarDbLevels;
            this.RightEarDbLevels = RightEarDbLevels;
            TimeOfTest = timeOfTest;
            DeviceEmail = deviceEmail;
            SN = sn;
            Calibrated_By = calibrated_by;
            Audiometer = audiometer;
            Calibration_Date = calibration_date;
            CustomerID = customerId;
        }
    }
}
