/*
 * A per-unit record linking a serial number and licence key to a customer id. It also tracks the
 * last calibration and test dates and a running test count. Nothing here updates the dates or the
 * count. Callers set them.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    public class Device
    {
        private string licensekey;
        private string serialNumber;
        /// <summary>
        /// Refers to a Customer by id only. No object reference keeps the two in sync.
        /// </summary>
        private int customerId;
        private string email;
        private string store;
        /// <summary>
        /// Both DateTime fields start at DateTime.MinValue until assigned, which callers can test
        /// for "never happened".
        /// </summary>
        private DateTime lastCalibration;
        private DateTime lastAutoTest;
        private int autoTestCount;

        private bool enterpriseReportLocked;
        private string reportPath;

        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public int CustomerId { get => customerId; set => customerId = value; }
        public string Email { get => email; set => email = value; }
        public string Store { get => store; set => store = value; }
        public DateTime LastCalibration { get => lastCalibration; set => lastCalibration = value; }
        public DateTime LastAutoTest { get => lastAutoTest; set => lastAutoTest = value; }
        /// <summary>
        /// Starts at 0 and is only changed through the setter.
        /// </summary>
        public int AutoTestCount { get => autoTestCount; set => autoTestCount = value; }

        public string Licensekey { get => licensekey; set => licensekey = value; }

        public bool EnterpriseReportLocked { get => enterpriseReportLocked; set => enterpriseReportLocked = value; }
        public string ReportPath { get => reportPath; set => reportPath = value; }
    }
}
