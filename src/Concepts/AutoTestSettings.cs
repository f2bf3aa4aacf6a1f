/*
 * Holds the parameters of one automated test run: a candidate frequency list with per-frequency
 * on/off flags, timing values, level bounds and a confirmation count range. It also publishes a
 * static list of named presets. Every instance, presets included, starts with its own fresh copy
 * of the frequency lists and timing defaults. Only the level, confirmation and type fields differ
 * between presets.
 */
using System;
using System.Collections.Generic;

namespace VelveNix.BusinessLogic.Concepts
{
    public class AutoTestSettings
    {
        /// <summary>
        /// Candidate frequencies. FrequencyChoice is matched to this list by position, so both
        /// lists must keep the same length (11 here) and the same order.
        /// </summary>
        private List<int> frequencies = new List<int>() { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
        /// <summary>
        /// Selects entries of Frequencies by index. With these defaults, 250, 500, 1000, 2000,
        /// 4000, 6000 and 8000 are selected, and 125, 750, 1500 and 3000 are not.
        /// </summary>
        private List<bool> frequencyChoice = new List<bool>() { false, true, true, false, true, false, true,false, true, true, true };
        private int toneLength = 1000;
        private int responsetime = 1000;
        /// <summary>
        /// The minimum and maximum random intervals start equal (2000 each), so a random pick
        /// between them has a zero-width range unless one of them is changed.
        /// </summary>
        private int minRandomInterval = 2000;
        private int maxRandomInterval = 2000;
        /// <summary>
        /// Every entry in DefaultSettings overwrites this default name.
        /// </summary>
        private string name = "Custom";

        /// <summary>
        /// These fields have no initializer, so they start at 0 until set. For Autotesttype, 0 is
        /// the same value the "20dB Test" preset uses.
        /// </summary>
        private int customerId;
        private int startLevel;
        private int maxLevel;
        private int minLevel;
        private int patientConfirmationsmin;
        private int patientConfirmationsmax;
        private int autotesttype;

        public List<int> Frequencies { get => frequencies; set => frequencies = value; }
        public List<bool> FrequencyChoice { get => frequencyChoice; set => frequencyChoice = value; }
        public int ToneLength { get => toneLength; set => toneLength = value; }    
        public int Responsetime { get => responsetime; set => responsetime = value; }
        public int MinRandomInterval { get => minRandomInterval; set => minRandomInterval = value; }
        public int MaxRandomInterval { get => maxRandomInterval; set => maxRandomInterval = value; }
        public int StartLevel { get => startLevel; set => startLevel = value; }
        public int MaxLevel { get => maxLevel; set => maxLevel = value; }
        public int MinLevel { get => minLevel; set => minLevel = value; }
        public string Name { get => name; set => name = value; }
        public int PatientConfirmationsMin { get => patientConfirmationsmin; set => patientConfirmationsmin = value; }
        public int PatientConfirmationsMax { get => patientConfirmationsmax; set => patientConfirmationsmax = value; }
        public int CustomerId { get => customerId; set => customerId = value; }
        public int Autotesttype { get => autotesttype; set => autotesttype = value; }

        /// <summary>
        /// A public static mutable list, so a change to the list or to any preset in it is seen by
        /// every caller in the process. All presets share StartLevel 20, MaxLevel 70 and MinLevel
        /// -10. Only "Hughson Westlake" asks for 2 to 3 confirmations. The others ask for exactly
        /// 1.
        /// </summary>
        public static List<AutoTestSettings> DefaultSettings = new List<AutoTestSettings>()
        { 
            new AutoTestSettings()
            {
                // The first seven presets take Autotesttype values 0 through 6 in order. "Custom
                // 1" and "Custom 2" do not set it, so they keep the default 0, the same value as
                // this preset.
                Name="20dB Test",
                Autotesttype=0,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },
            new AutoTestSettings()
            {
                Name="20dB_Random",
                Autotesttype=1,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },
            new AutoTestSettings()
            {
                Name="Hughson Westlake",
                Autotesttype=2,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=2,
                PatientConfirmationsMax =3
            },
            new AutoTestSettings()
            {
                Name="XXdb",
                Autotesttype=3,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },
            new AutoTestSettings()
            {
                Name="XXdb_Random",
                Autotesttype=4,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },
            new AutoTestSettings()
            {
                Name="Decrease 10 Random",
                Autotesttype=5,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },
            new AutoTestSettings()
            {
                Name="Decrease 5 Random",
                Autotesttype=6,
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },

            new AutoTestSettings()
            {
                Name="Custom 1",
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            },
            new AutoTestSettings()
            {
                Name="Custom 2",
                StartLevel=20,
                MaxLevel=70,
                MinLevel=-10,
                PatientConfirmationsMin=1,
                PatientConfirmationsMax =1
            }
        };
    }
}
