/*
 * An account record holding identity, login, notification and theming values, an optional logo
 * image, the test settings to use and the list of owned devices. Reference-type fields stay null
 * until assigned, because nothing here creates them.
 */
using System.Collections.Generic;

namespace VelveNix.BusinessLogic.Concepts
{
    public class Customer
    {
        private int id;
        private string customerName;
        private string email;
        private string password;
        /// <summary>
        /// Holds a reference to one AutoTestSettings instance, which may be shared. Setting it does
        /// not copy the object.
        /// </summary>
        private AutoTestSettings settings;
        private string centralEmail;
        /// <summary>
        /// These flags are independent of the address strings. A true flag with an empty or null
        /// address is not rejected here.
        /// </summary>
        private bool centralEmailBool;
        private bool patientEmailBool;
        private string themeColor;
        private string themeTextColor;
        private byte[] image;
        /// <summary>
        /// Starts null rather than empty, so callers must check it before enumerating.
        /// </summary>
        private List<Device> devices;
        private string reportPath;

        public int Id { get; set; }
        public string CustomerName { get => customerName; set => customerName = value; }

        public string Email { get => email; set => email = value; }
        public AutoTestSettings Settings { get => settings; set => settings = value; }
        public string CentralEmail { get => centralEmail; set => centralEmail = value; }
        public bool CentralEmailBool { get => centralEmailBool; set => centralEmailBool = value; }

        public bool PatientEmailBool { get => patientEmailBool; set => patientEmailBool = value; }

        public byte[] Image { get => image; set => image = value; }

        public string ThemeColor { get => themeColor; set => themeColor = value; }
        public string ThemeTextColor { get => themeTextColor; set => themeTextColor = value; }
        public List<Device> Devices { get => devices; set => devices = value; }
        /// <summary>
        /// The class stores whatever string is assigned to it and does no transformation of its
        /// own.
        /// </summary>
        public string Password { get => password; set => password = value; }
        public string ReportPath { get => reportPath; set => reportPath = value; }
    }
}
