/*
 * Turns the state of a USB audio device into 64-byte reports and back, through a tree of command
 * objects with one object per protocol command. Each AT64_protocol_class owns an Info_class that
 * it hands to its four group objects and all their commands, so the device name, the busy flag and
 * the one-shot force flag are shared within one device. To send, a caller sets public fields on a
 * command object and calls its Execute, which builds a new report and passes it to the
 * UsbCommunicationManager singleton. Each received report goes to the top-level ReceiveData, which
 * routes it by byte 0 (group) and byte 1 (command) to that command's ReceiveData. That method
 * stores the values, often through observable wrappers whose events fire only on a real change,
 * and may then invoke a callback. Multi-byte values are little-endian throughout.
 */
using System;
using System.Collections.Generic;

namespace VelveNix.AT64_Components
{
    /// <summary>
    /// Each instance holds one device's whole protocol state; the two static instances differ only
    /// in the name they are built with, which ends up in Info.Name.
    /// </summary>
    public class AT64_protocol_class
    {
        /// <summary>
        /// Both static instances are built when the type is first touched; GetImstance_D1 and
        /// GetImstance_D2 read these fields on every call rather than caching them.
        /// </summary>
        static AT64_protocol_class _instanceD1 = new AT64_protocol_class("D1");
        static AT64_protocol_class _instanceD2 = new AT64_protocol_class("D2");

        /// <summary>
        /// Shared by reference with every group and command built in the constructor; assigning a
        /// new Info_class here later would not reach them, since each keeps the reference it was
        /// given.
        /// </summary>
        public Info_class Info;
        /// <summary>
        /// Stays null until a Stopwatch is assigned through Watchdog; nothing in this class creates
        /// one.
        /// </summary>
        private System.Diagnostics.Stopwatch _sw;
        private bool _deviceIsConnected;

        /// <summary>
        /// Each group object handles one value of report byte 0 in ReceiveData: G0 takes 0x00, G200
        /// 0xC8, G240 0xF0 and G250 0xFA. All four get the same Info instance.
        /// </summary>
        public G0_class G0;
        public G200_class G200;
        public G250_class G250;
        public G240_class G240;

        public static AT64_protocol_class GetImstance_D1 => _instanceD1;
        public static AT64_protocol_class GetImstance_D2 => _instanceD2;

        /// <summary>
        /// Replaces the static field with a newly built object whose state and event subscriptions
        /// start from scratch. Anyone still holding the previous object keeps using it; only later
        /// calls to GetImstance_D1 or GetImstance_D2 see the new one. Although these are instance
        /// methods, they do not touch the instance they are called on.
        /// </summary>
        public void ReInit_D1_Instance() { _instanceD1 = new AT64_protocol_class("D1"); }
        public void ReInit_D2_Instance() { _instanceD2 = new AT64_protocol_class("D2"); }

        /// <summary>
        /// The device number becomes Info.Name, which every command passes along when it sends.
        /// Info is created before the groups because each group constructor casts its argument to
        /// Info_class and stores it.
        /// </summary>
        public AT64_protocol_class(string _QuadetorDeviceNumber)
        {
            Info = new Info_class();
            Info.Name = _QuadetorDeviceNumber;
            G0 = new G0_class(Info);
            G200 = new G200_class(Info);
            G250 = new G250_class(Info);
            G240 = new G240_class(Info);
        }

        /// <summary>
        /// Members carry explicit numbers with gaps (14-20 and 24-49), so casting an arbitrary byte
        /// to this type can give a value that has no name, rather than Unknown.
        /// </summary>
        public enum OutputEnum
        {
            Unknown = 0,
            NoSignalOutput = 1,
            AirConductorLeft = 2,
            AirConductorRight = 3,
            AirConductorBinaural = 4,
            BoneConductorLeft = 5,
            BoneConductorRight = 6,
            BoneConductorBinaural = 7,
            FreeFieldLeft = 8,
            FreeFieldRight = 9,
            FreeFieldBinaural = 10,
            InsertPhoneLeft = 11,
            InsertPhoneRight = 12,
            InsertPhoneBinaural = 13,
            User1 = 21,
            User2 = 22,
            User3 = 23,
            TympProbeSpeaker = 50,
            ContralateralHeadset = 51,
        }

        public enum EventSenderEnum
        {
            unknown,
            CursorControl,
            Controlpanel,
            Intrument
        }

        public delegate void SendDataEventHandler(byte[] B, string _objname);

        public event AT64_protocol_class.SendDataEventHandler SendMyData;
        /// <summary>
        /// Handlers run synchronously on the calling thread. Command objects do not raise this
        /// event: their Execute methods call baseCmdClass.SendData, which goes straight to the USB
        /// manager, so subscribers see only what code passes here explicitly.
        /// </summary>
        public void RaiseEventSendData(byte[] B, string _objname)
        {
            if (SendMyData != null)
            {
                SendMyData(B, _objname);
            }
        }

        public event System.EventHandler OnDeviceDisconnected;
        /// <summary>
        /// A plain flag: neither the getter nor the setter raises OnDeviceDisconnected, so code
        /// that marks the device as gone must also call RaiseEventOnDeviceDisconnected if listeners
        /// need to know.
        /// </summary>
        public bool DeviceIsConnected
        {
            get { return _deviceIsConnected; }
            set { _deviceIsConnected = value; }
        }
        /// <summary>
        /// Passes this protocol object as the sender, so a handler shared by both devices can tell
        /// them apart through the sender's Info.Name.
        /// </summary>
        public void RaiseEventOnDeviceDisconnected()
        {
            if (OnDeviceDisconnected != null)
            {
                OnDeviceDisconnected(this, System.EventArgs.Empty);
            }
        }

        public System.Diagnostics.Stopwatch Watchdog
        {
            get { return _sw; }
            set { _sw = value; }
        }

        /// <summary>
        /// Requires Watchdog to be set first, since the field starts as null. Calling Reset before
        /// Start makes the elapsed time count from zero again, even if the stopwatch was already
        /// running.
        /// </summary>
        public void Start_Watchdog()
        {
            _sw.Reset();
            _sw.Start();
        }

        /// <summary>
        /// Base of every command object. It holds the per-command Echo flag, the last report kept
        /// for duplicate checks by some commands, a blocking sleep helper and the single path by
        /// which a report leaves for the USB layer.
        /// </summary>
        public class baseCmdClass
        {
            /// <summary>
            /// Maps to bit value 1 of report byte 2. Most Execute methods copy it out, and most
            /// ReceiveData methods copy the device's bit back in, which raises Echo's events when
            /// it changes.
            /// </summary>
            public Boolean_class Echo;
            private int _UsbTimingDelay = 30;
            /// <summary>
            /// Starts as 64 zero bytes. Commands that suppress repeats compare their fresh report
            /// with this array byte by byte. The G250 commands that assign it store the sent array
            /// itself; each Execute builds a new array, so the stored one is not overwritten by the
            /// next report.
            /// </summary>
            public byte[] LastByteArray;
            /// <summary>
            /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is what lets the
            /// loop in Sleep, running on the calling thread, see Enabled turn false.
            /// </summary>
            private System.Timers.Timer SleepTimer = new System.Timers.Timer();
            public baseCmdClass()
            {
                SleepTimer.Elapsed += SleepTimer_Elapsed;
                Echo = new Boolean_class();
                LastByteArray = new byte[64];
            }

            /// <summary>
            /// Turning the timer off here both ends the wait in Sleep and stops further Elapsed
            /// events, which the timer would otherwise keep raising at each interval.
            /// </summary>
            void SleepTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                SleepTimer.Enabled = false;
            }
            /// <summary>
            /// Blocks the calling thread by spinning until the timer fires. If the timer is already
            /// enabled, for example by a Sleep running on another thread, it returns at once
            /// without waiting. The interval must be greater than zero, because System.Timers.Timer
            /// rejects zero or negative intervals with an ArgumentException.
            /// </summary>
            public void Sleep(int milisec)
            {
                if (!SleepTimer.Enabled)
                {
                    SleepTimer.Interval = (double)milisec;
                    // Enabling starts the countdown; the empty loop that follows then polls
                    // Enabled until SleepTimer_Elapsed clears it.
                    SleepTimer.Enabled = true;
                    while (SleepTimer.Enabled) ;
                }
            }

            public int UsbTimingDelay
            {
                get { return _UsbTimingDelay; }
                set { _UsbTimingDelay = value; }
            }

            /// <summary>
            /// Every report, from either device instance and every group, reaches the same
            /// UsbCommunicationManager singleton here, after a console line is written.
            /// </summary>
            public void SendData(byte[] B, string _objname)
            {
                System.Console.WriteLine("Attempting to send data from AT64");

                VelveNix.UsbServices.UsbCommunicationManager _usbCommunicationManager = VelveNix.UsbServices.UsbCommunicationManager.GetInstance;
                _usbCommunicationManager.SendData(B);
            }
        }

        /// <summary>
        /// Per-device state shared by reference with every command object of one
        /// AT64_protocol_class, so a flag set through one command is seen by all the others.
        /// </summary>
        public class Info_class
        {
            /// <summary>
            /// One-shot override for duplicate suppression. G0.C0, G0.C100 and G250.C80 send even
            /// an unchanged report while it is true, and each clears it after Execute whether or
            /// not it sent. Setting it therefore forces exactly the next such Execute through,
            /// whichever of the three runs first.
            /// </summary>
            public bool ForceCommandThrough;
            /// <summary>
            /// Overwritten with the device number by the AT64_protocol_class constructor.
            /// </summary>
            private string _name = "D1";
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// Busy handshake with the device. Several Execute methods set it: most G200 commands
            /// copy Echo.Value into it, and G240.C170 and G250.C81 set it to true. The replies of
            /// G200.C0, G200.C1, G240.C170, G240.C200 and G250.C81 clear it, so its OnValOff
            /// signals that such a reply arrived.
            /// </summary>
            public Boolean_class DeviceBussy;

            /// <summary>
            /// Raised by G200.C0.ReceiveData when the identity reply has a non-empty serial number
            /// and a device ID of 31, 32 or 33.
            /// </summary>
            public event System.EventHandler OnDeviceReady;
            /// <summary>
            /// Raised by G200.C0.ReceiveData for an empty or unterminated serial number, or for a
            /// device ID outside 31-33.
            /// </summary>
            public event System.EventHandler OnDeviceNewEmptyDeviceFound;

            public void RaiseEventOnDeviceReady()
            {
                if (OnDeviceReady != null)
                {
                    OnDeviceReady(this, System.EventArgs.Empty);
                }
            }
            public void RaiseEventOnNewEmptyDeviceFound()
            {
                if (OnDeviceNewEmptyDeviceFound != null)
                {
                    OnDeviceNewEmptyDeviceFound(this, System.EventArgs.Empty);
                }
            }

            public Info_class()
            {
                DeviceBussy = new Boolean_class();
            }
        }

        /// <summary>
        /// Observable byte. The setter stores the new value first and then raises OnChanged only if
        /// the value differs, so handlers read the new value and writing the same value again
        /// raises nothing.
        /// </summary>
        public class Byte_class
        {
            private byte _Value;
            public byte Value
            {
                get { return _Value; }
                set
                {
                    bool B = false;
                    if (_Value != value) { B = true; }
                    _Value = value;
                    if (B)
                    {
                        if (OnChanged != null)
                        {
                            OnChanged(this, System.EventArgs.Empty);
                        }
                    }

                }
            }
            public event System.EventHandler OnChanged;

        }
        /// <summary>
        /// Observable bool that follows the same store-then-notify rule as Byte_class. On a real
        /// change OnValChange fires first, then exactly one of OnValOn (now true) or OnValOff (now
        /// false); repeating the current value raises nothing.
        /// </summary>
        public class Boolean_class
        {
            private bool _value;

            public bool Value
            {
                get { return _value; }
                set
                {
                    bool B = false;
                    if (_value != value) { B = true; }
                    _value = value;
                    if (B)
                    {
                        if (OnValChange != null)
                        {
                            OnValChange(this, System.EventArgs.Empty);
                        }

                        if (value == true)
                        {
                            if (OnValOn != null)
                            {
                                OnValOn(this, System.EventArgs.Empty);
                            }
                        }
                        else
                        {
                            if (OnValOff != null)
                            {
                                OnValOff(this, System.EventArgs.Empty);
                            }
                        }
                    }
                }
            }
            public event System.EventHandler OnValChange;
            public event System.EventHandler OnValOn;
            public event System.EventHandler OnValOff;
        }

        /// <summary>
        /// Observable short; OnChanged fires only when the stored value actually changes.
        /// </summary>
        public class Short_class
        {
            private short _Value;
            public short Value
            {
                get { return _Value; }
                set
                {
                    bool B = false;
                    if (_Value != value) { B = true; }
                    _Value = value;
                    if (B)
                    {
                        if (OnChanged != null)
                        {
                            OnChanged(this, System.EventArgs.Empty);
                        }
                    }
                }
            }
            public event System.EventHandler OnChanged;
        }

        /// <summary>
        /// Observable string compared by value with !=. OnChangedBoolean records whether the most
        /// recent assignment changed the text; every assignment overwrites it, so writing the same
        /// text again sets it back to false.
        /// </summary>
        public class String_class
        {
            private string _Value = "";
            public bool OnChangedBoolean;
            public string Value
            {
                get { return _Value; }
                set
                {
                    bool B = false;
                    if (_Value != value) { B = true; }
                    _Value = value;
                    OnChangedBoolean = B;
                    if (B)
                    {
                        if (OnChanged != null)
                        {
                            OnChanged(this, System.EventArgs.Empty);
                        }
                    }
                }
            }
            public event System.EventHandler OnChanged;
        }

        /// <summary>
        /// Observable array compared by reference, not by contents. Assigning a new array always
        /// raises OnChanged, even when it holds the same numbers, while changing elements through
        /// Values[i] raises nothing. The default 27 zeros match the 27 values that G250.C80 and C90
        /// carry.
        /// </summary>
        public class Short_Array_class
        {
            private short[] _Values = new short[27];
            public short[] Values
            {
                get { return _Values; }
                set
                {
                    bool B = false;
                    if (_Values != value) { B = true; }
                    _Values = value;
                    if (B)
                    {
                        if (OnChanged != null)
                        {
                            OnChanged(this, System.EventArgs.Empty);
                        }
                    }
                }
            }
            public event System.EventHandler OnChanged;

        }

        /// <summary>
        /// Tone frequency in whole hertz, kept between 1 and 20000, with a mapping to and from the
        /// 21 index values that StepUp and StepDown move through.
        /// </summary>
        public class Frequency_class
        {
            private short _Hz = 1000;
            private short _Hz_decimal;
            public short Hz
            {
                get { return _Hz; }
                // Change is judged on the raw value before clamping. With Hz at 20000, assigning
                // 25000 stores 20000 again but still raises OnChange. Values that arrive from the
                // device through G0.C0.ReceiveData are clamped the same way, so a negative short
                // becomes 1.
                set
                {
                    bool B = false;
                    if (_Hz != value) { B = true; }
                    _Hz = value;

                    if (_Hz < 1) { _Hz = 1; }
                    if (_Hz > 20000) { _Hz = 20000; }

                    if (B)
                    {
                        if (OnChange != null)
                        {
                            OnChange(this, System.EventArgs.Empty);
                        }
                    }
                }
            }
            /// <summary>
            /// Returns the index of the band the frequency falls into; each band runs up to the
            /// midpoint with the next listed frequency, and the trailing comments give each band's
            /// nominal value. Index numbers are not in pitch order, because 226 Hz (19) and 678 Hz
            /// (20) sit between other bands. Example: 700 Hz is not below 700 but is below 875, so
            /// it maps to 3 (750 Hz).
            /// </summary>
            public int Index
            {
                get
                {
                    if (_Hz < 188) { return 0; } //125 Hz
                    if (_Hz < 235) { return 19; } //226 Hz
                    if (_Hz < 375) { return 1; } //250 Hz
                    if (_Hz < 625) { return 2; } //500 Hz
                    if (_Hz < 700) { return 20; } //678 Hz
                    if (_Hz < 875) { return 3; } //750 Hz
                    if (_Hz < 1250) { return 4; } //1000 Hz
                    if (_Hz < 1750) { return 5; } //1500 Hz
                    if (_Hz < 2500) { return 6; } //2000 Hz
                    if (_Hz < 3500) { return 7; } //3000 Hz
                    if (_Hz < 5000) { return 8; } //4000 Hz
                    if (_Hz < 7000) { return 9; } //6000 Hz
                    if (_Hz < 8500) { return 10; } //8000 Hz
                    if (_Hz < 9500) { return 11; } //9000 Hz
                    if (_Hz < 10500) { return 12; } //10000 Hz
                    if (_Hz < 11700) { return 13; } //11200 Hz
                    if (_Hz < 13000) { return 14; } //12500 Hz
                    if (_Hz < 15000) { return 15; } //14000 Hz
                    if (_Hz < 17000) { return 16; } // 16000
                    if (_Hz < 19000) { return 17; } // 18000
                    if (_Hz < 21000) { return 18; } // 20000
                    // Reached only for 21000 Hz and above, which the Hz setter never stores.
                    return 0;
                }
                // Assigns through Hz, so clamping and OnChange apply. Unknown indexes, negatives
                // included, select 1000 Hz. Each listed value maps back to its own index: 13 gives
                // 11200 Hz, and 11200 Hz reads back as 13.
                set
                {
                    switch (value)
                    {
                        case 0: Hz = 125; break;
                        case 1: Hz = 250; break;
                        case 2: Hz = 500; break;
                        case 3: Hz = 750; break;
                        case 4: Hz = 1000; break;
                        case 5: Hz = 1500; break;
                        case 6: Hz = 2000; break;
                        case 7: Hz = 3000; break;
                        case 8: Hz = 4000; break;
                        case 9: Hz = 6000; break;
                        case 10: Hz = 8000; break;
                        case 11: Hz = 9000; break;
                        case 12: Hz = 10000; break;
                        case 13: Hz = 11200; break;
                        case 14: Hz = 12500; break;
                        case 15: Hz = 14000; break;
                        case 16: Hz = 16000; break;
                        case 17: Hz = 18000; break;
                        case 18: Hz = 20000; break;
                        case 19: Hz = 226; break;
                        case 20: Hz = 678; break;
                        default:
                            Hz = 1000;
                            break;
                    }
                }
            }

            public void StepUp()
            {
                // Stepping goes only through indexes 0-10 (125 Hz to 8 kHz), but it moves by index
                // number, not by pitch. From 226 Hz (index 19) or 678 Hz (index 20) StepUp does
                // nothing; StepDown goes from 226 Hz to 125 Hz and from 678 Hz to 226 Hz.
                if (Index < 10) { Index++; }
            }
            public void StepDown()
            {
                // Handled separately because Index - 1 from 19 would be 18, which is 20 kHz,
                // instead of the next lower pitch.
                if (Index == 19) { Index = 0; }
                else if (Index > 0) { Index--; }
            }

            /// <summary>
            /// Below 1000 Hz it shows whole hertz, for example "500 Hz". From 1000 up it divides by
            /// 1000 and applies the format "#.#", which rounds to one decimal and drops a trailing
            /// zero together with the point: 1500 gives "1.5 KHz", 2000 gives "2 KHz" and 11200
            /// gives "11.2 KHz". The current culture supplies the decimal separator.
            /// </summary>
            public string Friendly_string_Khz
            {
                get
                {
                    string S = "";
                    double d = _Hz;
                    if (_Hz < 1000)
                    {
                        S = _Hz.ToString() + " Hz";
                    }
                    else
                    {
                        S = (d / 1000).ToString("#.#") + " KHz";
                    }
                    return S;
                }
            }
            public event System.EventHandler OnChange;
        }

        /// <summary>
        /// Attenuator level held in tenths of a decibel, with a whole-decibel view, an index view
        /// and stepping.
        /// </summary>
        public class Attenuator_class
        {
            /// <summary>
            /// 400 tenths, that is 40 dB.
            /// </summary>
            private short _dB_10del = 400;
            /// <summary>
            /// Decibels moved by each StepUp or StepDown call.
            /// </summary>
            public int AttStepSize = 5;

            public event System.EventHandler OnAttChange;

            public short dB_10del
            {
                get { return _dB_10del; }
                // No range check: values from the device or from dB are stored as given, and
                // OnAttChange fires only on a real change.
                set
                {
                    bool B = false;
                    if (_dB_10del != value) { B = true; }
                    _dB_10del = value;

                    if (B)
                    {
                        if (OnAttChange != null)
                        {
                            OnAttChange(this, System.EventArgs.Empty);
                        }
                    }
                }
            }
            public short dB
            {
                // Integer division truncates toward zero, so 455 reads as 45 and -15 as -1. The
                // setter multiplies by 10, so assigning through dB always drops any tenths.
                get { return (short)(dB_10del / 10); }
                set { dB_10del = (short)(value * 10); }
            }
            public int Index // -10..120 dB 
            {
                get
                {
                    // Index 0 is -10 dB and each index is 5 dB more, as in the setter's table. For
                    // example, 40 dB is index 10. Values outside 0-26 are ignored by the setter.
                    return (dB + 10) / 5;
                }
                // Assigns through dB, so a valid index replaces any tenths and raises OnAttChange
                // when the level differs.
                set
                {
                    switch (value)
                    {
                        case 0: dB = -10; break;
                        case 1: dB = -5; break;
                        case 2: dB = 0; break;
                        case 3: dB = 5; break;
                        case 4: dB = 10; break;
                        case 5: dB = 15; break;
                        case 6: dB = 20; break;
                        case 7: dB = 25; break;
                        case 8: dB = 30; break;
                        case 9: dB = 35; break;

                        case 10: dB = 40; break;
                        case 11: dB = 45; break;
                        case 12: dB = 50; break;
                        case 13: dB = 55; break;
                        case 14: dB = 60; break;
                        case 15: dB = 65; break;
                        case 16: dB = 70; break;
                        case 17: dB = 75; break;
                        case 18: dB = 80; break;
                        case 19: dB = 85; break;

                        case 20: dB = 90; break;
                        case 21: dB = 95; break;
                        case 22: dB = 100; break;
                        case 23: dB = 105; break;
                        case 24: dB = 110; break;
                        case 25: dB = 115; break;
                        case 26: dB = 120; break;
                    }
                }
            }
            /// <summary>
            /// Allowed only from -10 up to just under 110. With the default 5 dB step, 105 goes to
            /// 110 and 110 stays put, so stepping tops out at 110 while Index can reach 120. A
            /// level below -10 never steps up. With AttStepSize 10, 105 would step to 115.
            /// </summary>
            public void StepUp()
            {
                if (dB >= -10 && dB < 110)
                {
                    dB += (short)AttStepSize;
                }
            }
            /// <summary>
            /// Allowed from just above -10 up to 120. From -5, one 5 dB step lands on -10, where
            /// stepping down stops; a level above 120 never steps down.
            /// </summary>
            public void StepDown()
            {
                if (dB > -10 && dB <= 120)
                {
                    dB -= (short)AttStepSize;
                }
            }
        }
        /// <summary>
        /// Tone settings that G0.C0 sends with each output report: the frequency as a two-byte
        /// value and the two warble bytes as they stand.
        /// </summary>
        public class ToneGenerator_class
        {
            public Frequency_class Frequency;
            public Boolean_class Warble;
            private byte _WarbleFrequency = 25;
            private byte _WarbleProcent = 1;
            public ToneGenerator_class()
            {
                Frequency = new Frequency_class();
                Frequency.Hz = 1000;
                Warble = new Boolean_class();
            }
            public byte WarbleProcent
            {
                get { return _WarbleProcent; }
                set { _WarbleProcent = value; } // 0 - Linear 1-8

            }
            public byte WarbleFrequency
            {
                get { return _WarbleFrequency; }
                set { _WarbleFrequency = value; }

            }
        }

        /// <summary>
        /// Seven separate indicator flags, each its own Boolean_class, so a listener can subscribe
        /// to one indicator's on and off events.
        /// </summary>
        public class Diodes_class
        {
            public Boolean_class Patient_Response_mono;
            public Boolean_class Patient_Response_Left;
            public Boolean_class Patient_Response_Right;
            public Boolean_class Setup;
            public Boolean_class NotHeard;
            public Boolean_class Print;
            public Boolean_class AutoTestStart;

            public Diodes_class()
            {
                Patient_Response_mono = new Boolean_class();
                Patient_Response_Left = new Boolean_class();
                Patient_Response_Right = new Boolean_class();
                Setup = new Boolean_class();
                NotHeard = new Boolean_class();
                Print = new Boolean_class();
                AutoTestStart = new Boolean_class();
            }
        }
        /// <summary>
        /// One output channel of G0.C0. In the report, channel n (1-4) uses the block that starts
        /// at 4 + 10(n-1). The block holds a flag byte (Intr 1, Const 2, Pulse 4,
        /// Presentation_Indicator 8, Toggle 16), then the attenuation in tenths of a dB over two
        /// bytes, then the input and output selectors.
        /// </summary>
        public class Channel_class
        {
            public Boolean_class Intr;
            public Boolean_class Const;
            public Boolean_class Pulse;
            public Boolean_class Presentation_Indicator;
            /// <summary>
            /// ReceiveData reads this from bit value 16, but Execute writes only the four lower
            /// flags, so a sent flag byte never has bit value 16 set.
            /// </summary>
            public Boolean_class Toggle;
            public Attenuator_class Att_1;
            public Byte_class Input_selector_1;
            public Byte_class Output_selector;
            public Attenuator_class Cursor_dB;

            public Channel_class()
            {
                Intr = new Boolean_class();
                Const = new Boolean_class();
                Pulse = new Boolean_class();
                Presentation_Indicator = new Boolean_class();
                Toggle = new Boolean_class();
                Att_1 = new Attenuator_class();
                Input_selector_1 = new Byte_class();
                Output_selector = new Byte_class();
                Cursor_dB = new Attenuator_class();
            }
        }

        /// <summary>
        /// Group 0 (report byte 0 = 0x00): the live output state, the equalizer switch and the
        /// patient response poll.
        /// </summary>
        public class G0_class
        {
            public C0_class C0;
            public C100_class C100;
            public C1_class C1;


            public Info_class info;
            /// <summary>
            /// The argument must be the device's Info_class; anything else fails the cast here with
            /// an InvalidCastException.
            /// </summary>
            public G0_class(object _obj)
            {
                info = (Info_class)_obj;
                C0 = new C0_class(_obj);
                C1 = new C1_class(_obj);
                C100 = new C100_class(_obj);
            }

            /// <summary>
            /// The whole output state of the four channels and the tone generator, carried in one
            /// report in both directions.
            /// </summary>
            public class C0_class : baseCmdClass
            {

                public object obj;
                public Info_class info;
                public Channel_class CH1;
                public Channel_class CH2;
                public Channel_class CH3;
                public Channel_class CH4;
                public ToneGenerator_class ToneGenerator;
                public Boolean_class AttenuatorMode_SPL;
                public Boolean_class AttenuatorModeNoCal;
                public C0_class(object _obj)
                {
                    info = (Info_class)_obj;
                    CH1 = new Channel_class();
                    CH2 = new Channel_class();
                    CH3 = new Channel_class();
                    CH4 = new Channel_class();
                    ToneGenerator = new ToneGenerator_class();
                    AttenuatorMode_SPL = new Boolean_class();
                    AttenuatorModeNoCal = new Boolean_class();
                }

                /// <summary>
                /// Needs a report of at least 64 bytes. Fields are written one at a time through
                /// their observable wrappers, so a reply that repeats the current values raises no
                /// events. Change handlers that fire early (CH1) run before later fields (CH2
                /// onward and the tone generator) are updated.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);

                    CH1.Intr.Value = RecivedBitInByte(B[4], 1);
                    CH1.Const.Value = RecivedBitInByte(B[4], 2);
                    CH1.Pulse.Value = RecivedBitInByte(B[4], 4);
                    CH1.Presentation_Indicator.Value = RecivedBitInByte(B[4], 8);
                    CH1.Toggle.Value = RecivedBitInByte(B[4], 16);
                    CH1.Att_1.dB_10del = ToShort(B[5], B[6]);
                    CH1.Input_selector_1.Value = B[7];
                    CH1.Output_selector.Value = B[8];

                    CH2.Intr.Value = RecivedBitInByte(B[14], 1);
                    CH2.Const.Value = RecivedBitInByte(B[14], 2);
                    CH2.Pulse.Value = RecivedBitInByte(B[14], 4);
                    CH2.Presentation_Indicator.Value = RecivedBitInByte(B[14], 8);
                    CH2.Toggle.Value = RecivedBitInByte(B[14], 16);
                    CH2.Att_1.dB_10del = ToShort(B[15], B[16]);
                    CH2.Input_selector_1.Value = B[17];
                    CH2.Output_selector.Value = B[18];

                    CH3.Intr.Value = RecivedBitInByte(B[24], 1);
                    CH3.Const.Value = RecivedBitInByte(B[24], 2);
                    CH3.Pulse.Value = RecivedBitInByte(B[24], 4);
                    CH3.Presentation_Indicator.Value = RecivedBitInByte(B[24], 8);
                    CH3.Toggle.Value = RecivedBitInByte(B[24], 16);
                    CH3.Att_1.dB_10del = ToShort(B[25], B[26]);
                    CH3.Input_selector_1.Value = B[27];
                    CH3.Output_selector.Value = B[28];

                    CH4.Intr.Value = RecivedBitInByte(B[34], 1);
                    CH4.Const.Value = RecivedBitInByte(B[34], 2);
                    CH4.Pulse.Value = RecivedBitInByte(B[34], 4);
                    CH4.Presentation_Indicator.Value = RecivedBitInByte(B[34], 8);
                    CH4.Toggle.Value = RecivedBitInByte(B[34], 16);
                    CH4.Att_1.dB_10del = ToShort(B[35], B[36]);
                    CH4.Input_selector_1.Value = B[37];
                    CH4.Output_selector.Value = B[38];

                    ToneGenerator.Frequency.Hz = ToShort(B[44], B[45]);
                    ToneGenerator.WarbleFrequency = B[46];
                    ToneGenerator.WarbleProcent = B[47];

                    // Only the SPL mode bit is read back; AttenuatorModeNoCal, bit value 2 of byte
                    // 63, is not.
                    AttenuatorMode_SPL.Value = RecivedBitInByte(B[63], 1);



                }

                public void Execute()
                {
                    // A new array on each call, so every byte not written below goes out as zero.
                    byte[] B = new byte[64];
                    B[0] = 0x00; //Level 0
                    B[1] = 0x00; //Cmd    0
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    // Every report built in this file puts the fixed value 0xC9 in byte 3.
                    B[3] = 0xC9;

                    B[4] = SetBitInByte(CH1.Intr.Value, B[4], 1);
                    B[4] = SetBitInByte(CH1.Const.Value, B[4], 2);
                    B[4] = SetBitInByte(CH1.Pulse.Value, B[4], 4);
                    B[4] = SetBitInByte(CH1.Presentation_Indicator.Value, B[4], 8);
                    // Low byte first: the default 400 tenths becomes 0x90 in byte 5 and 0x01 in
                    // byte 6.
                    FromShort(CH1.Att_1.dB_10del, out B[5], out B[6]);
                    B[7] = CH1.Input_selector_1.Value;
                    B[8] = CH1.Output_selector.Value;

                    B[14] = SetBitInByte(CH2.Intr.Value, B[14], 1);
                    B[14] = SetBitInByte(CH2.Const.Value, B[14], 2);
                    B[14] = SetBitInByte(CH2.Pulse.Value, B[14], 4);
                    B[14] = SetBitInByte(CH2.Presentation_Indicator.Value, B[14], 8);
                    FromShort(CH2.Att_1.dB_10del, out B[15], out B[16]);
                    B[17] = CH2.Input_selector_1.Value;
                    B[18] = CH2.Output_selector.Value;

                    B[24] = SetBitInByte(CH3.Intr.Value, B[24], 1);
                    B[24] = SetBitInByte(CH3.Const.Value, B[24], 2);
                    B[24] = SetBitInByte(CH3.Pulse.Value, B[24], 4);
                    B[24] = SetBitInByte(CH3.Presentation_Indicator.Value, B[24], 8);
                    FromShort(CH3.Att_1.dB_10del, out B[25], out B[26]);
                    B[27] = CH3.Input_selector_1.Value;
                    B[28] = CH3.Output_selector.Value;

                    B[34] = SetBitInByte(CH4.Intr.Value, B[34], 1);
                    B[34] = SetBitInByte(CH4.Const.Value, B[34], 2);
                    B[34] = SetBitInByte(CH4.Pulse.Value, B[34], 4);
                    B[34] = SetBitInByte(CH4.Presentation_Indicator.Value, B[34], 8);
                    FromShort(CH4.Att_1.dB_10del, out B[35], out B[36]);
                    B[37] = CH4.Input_selector_1.Value;
                    B[38] = CH4.Output_selector.Value;

                    FromShort(ToneGenerator.Frequency.Hz, out B[44], out B[45]);
                    B[46] = ToneGenerator.WarbleFrequency;
                    B[47] = ToneGenerator.WarbleProcent;

                    B[63] = SetBitInByte(AttenuatorMode_SPL.Value, B[63], 1);
                    B[63] = SetBitInByte(AttenuatorModeNoCal.Value, B[63], 2);

                    // One-shot flag. It is encoded into this report and then reset, which raises
                    // OnValOff if it was set, so the next Execute sends bit value 2 clear unless
                    // the caller sets the flag again.
                    AttenuatorModeNoCal.Value = false;
                    // Sends when ForceCommandThrough is set or when the report differs byte for
                    // byte from LastByteArray.
                    if (info.ForceCommandThrough || !ArraysEqual<byte>(LastByteArray, B))
                    {
                        SendData(B, info.Name);

                    }
                    // Cleared whether or not a report went out, so one setting forces at most one
                    // send.
                    info.ForceCommandThrough = false;

                }
            }
            /// <summary>
            /// Equalizer switch for the left and right sides. Execute always sends, with no
            /// duplicate check.
            /// </summary>
            public class C1_class : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public bool EnableEQLeft;
                public bool EnableEQRight;
                public byte EQVersion;

                public C1_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0x00; //Level 0
                    B[1] = 0x01; //Cmd    1
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = 1;      //EqFlag "1" eq mono, signal only to left ear. "2" eq mono, signal to right ear. "3" eq stereo
                    if (EnableEQLeft)
                    {
                        B[5] = 1;
                    }
                    else
                    {
                        B[5] = 0;
                    }
                    if (EnableEQRight)
                    {
                        B[6] = 1;
                    }
                    else
                    {
                        B[6] = 0;
                    }
                    SendData(B, info.Name);
                }
                /// <summary>
                /// Any non-zero byte counts as enabled. Echo is not read back here, unlike in C0
                /// and C100.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    if (B[5] == 0)
                    {
                        EnableEQLeft = false;
                    }
                    else
                    {
                        EnableEQLeft = true;
                    }


                    if (B[6] == 0)
                    {
                        EnableEQRight = false;
                    }
                    else
                    {
                        EnableEQRight = true;
                    }
                    EQVersion = B[8];
                }
            }
            /// <summary>
            /// Polls the state of the patient response button.
            /// </summary>
            public class C100_class : baseCmdClass
            {
                public object obj;
                public Boolean_class PatientResponse;
                public Info_class info;

                public C100_class(object _obj)
                {
                    info = (Info_class)_obj;
                    obj = _obj;
                    PatientResponse = new Boolean_class();
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    PatientResponse.Value = RecivedBitInByte(B[4], 1);
                }

                /// <summary>
                /// The report carries only the group, the command and byte 3; Echo is not encoded.
                /// Every report this builds is therefore identical, and whether it is sent depends
                /// only on LastByteArray and ForceCommandThrough.
                /// </summary>
                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0x00; //Level 0
                    B[1] = 0x64; //Cmd    100
                    B[3] = 0xC9;

                    if (info.ForceCommandThrough || !ArraysEqual<byte>(LastByteArray, B))
                    {
                        // obj and info hold the same Info_class, so this sends under the device
                        // name like the other commands.
                        SendData(B, ((Info_class)obj).Name);
                    }
                    info.ForceCommandThrough = false;
                }
            }


        }

        /// <summary>
        /// Group 200 (report byte 0 = 0xC8): device identity, connection state, button and LED
        /// colours, and stored strings.
        /// </summary>
        public class G200_class
        {
            public C0_class C0;
            public C1_class C1;
            public C2_class C2;
            public C3_class C3;
            public C4_class C4;
            public C8_class C8;
            public C9_class C9;
            public C10_class C10;
            public C20_class C20;
            public C21_class C21;
            public C22_class C22;

            public G200_class(object _obj)
            {
                C0 = new C0_class(_obj);
                C1 = new C1_class(_obj);
                C2 = new C2_class(_obj);
                C3 = new C3_class(_obj);
                C4 = new C4_class(_obj);
                C8 = new C8_class(_obj);
                C9 = new C9_class(_obj);
                C10 = new C10_class(_obj);
                C20 = new C20_class(_obj);
                C21 = new C21_class(_obj);
                C22 = new C22_class(_obj);
            }

            /// <summary>
            /// Device identity: IDs, firmware version, transducer IDs and the serial number. Its
            /// reply decides whether the device is reported as ready.
            /// </summary>
            public class C0_class : baseCmdClass
            {
                public object obj;
                public bool ForceCommandThrough;
                public Short_class State;
                public byte Function;//0=read
                public Byte_class DeviceID;
                public byte HwID;
                public byte HwRevision;
                public byte TestState;
                public byte PCsoft;
                public byte FW_version_minor;
                public byte FW_version_major;
                public string FW_version_freindly_string;
                public int FW_version_freindly_int;
                public byte FW_subversion;
                public byte FW_BuildNo;
                public int FW_and_Build_version_freindly_int;
                public byte SoundCard_activate;
                public byte Hphone1_TransducerID;
                public byte Bone_TransducerID;
                public String_class SerialNumber;
                public bool Active;
                public Info_class info;
                public C0_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = 0x00;
                    DeviceID = new Byte_class();
                    FW_version_minor = 0;
                    FW_version_major = 0;
                    FW_version_freindly_string = "";
                    FW_version_freindly_int = 0;
                    FW_and_Build_version_freindly_int = 0;
                    HwID = 0x00;
                    PCsoft = 0x00;
                    SoundCard_activate = 0x00;
                    Hphone1_TransducerID = 0x00;
                    Bone_TransducerID = 0x00;
                    SerialNumber = new String_class();
                    Active = false;
                }

                /// <summary>
                /// Parses the identity reply, clears the shared busy flag and then raises
                /// OnDeviceReady or OnDeviceNewEmptyDeviceFound on Info.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    Function = B[4];
                    DeviceID.Value = B[5];
                    HwID = B[6];
                    PCsoft = B[7];
                    SoundCard_activate = B[8];
                    FW_version_minor = B[9];
                    FW_version_major = B[10];
                    HwRevision = B[16];
                    // Byte 11 is read twice: as a whole byte for FW_BuildNo, and for its bit value
                    // 1 as Active below.
                    FW_BuildNo = B[11];

                    // The version bytes are shown as hex digits: major 0x12 and minor 0x05 give
                    // "12.5".
                    FW_version_freindly_string = FW_version_major.ToString("X") + "." + FW_version_minor.ToString("X");
                    // Reads each byte's hex digits as a decimal number: major 0x12 and minor 0x05
                    // give 12 * 100 + 5 = 1205. A byte whose hex form contains A-F, such as 0x1A,
                    // makes Convert.ToInt32 throw a FormatException out of ReceiveData.
                    FW_version_freindly_int = Convert.ToInt32(FW_version_minor.ToString("X")) + (Convert.ToInt32(FW_version_major.ToString("X"))) * 100;
                    // Appends the build number as three decimal places: version 1205 with build 7
                    // gives 1205007.
                    FW_and_Build_version_freindly_int = (FW_version_freindly_int * 1000) + FW_BuildNo;

                    Active = RecivedBitInByte(B[11], 1);
                    Hphone1_TransducerID = B[12];
                    Bone_TransducerID = B[13];

                    // The serial number field is bytes 24-44, 21 characters, matching the 20
                    // characters plus NUL that Execute writes.
                    char[] ASCII_serialnumber = new char[21];
                    for (int i = 24; i < 45; i++)
                    {
                        try
                        {
                            ASCII_serialnumber[i - 24] = (char)B[i];
                        }
                        catch (Exception)
                        {
                        }
                    }
                    string tmpSerialnumber = new string(ASCII_serialnumber);
                    try
                    {
                        // Keeps the text up to the first NUL. If the 21 bytes hold no NUL, IndexOf
                        // returns -1 and Substring throws. The catch then raises
                        // OnDeviceNewEmptyDeviceFound, and SerialNumber keeps its previous value,
                        // which the check below then tests.
                        SerialNumber.Value = tmpSerialnumber.Substring(0, tmpSerialnumber.IndexOf('\0'));
                    }
                    catch (Exception)
                    {
                        info.RaiseEventOnNewEmptyDeviceFound();
                    }

                    // Cleared before the ready events are raised, so their handlers already see
                    // the device as not busy.
                    info.DeviceBussy.Value = false;

                    // Ready needs both a non-empty serial number and a device ID of 31, 32 or 33;
                    // every other combination is reported as a new empty device.
                    if (SerialNumber.Value != "")
                    {
                        switch (DeviceID.Value)
                        {
                            case 31:
                            case 32:
                            case 33:
                                info.RaiseEventOnDeviceReady();
                                break;
                            default:
                                info.RaiseEventOnNewEmptyDeviceFound();
                                break;
                        }
                    }
                    else
                    {
                        info.RaiseEventOnNewEmptyDeviceFound();
                    }

                }
                /// <summary>
                /// DeviceBussy copies Echo. With an echo requested, the device is marked busy until
                /// the identity reply clears the flag; without one, it is marked free at once.
                /// </summary>
                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xc8; //Level 200
                    B[1] = 0x00; //Cmd    0
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function;
                    B[5] = DeviceID.Value;
                    B[6] = HwID;
                    B[7] = PCsoft;
                    B[8] = SoundCard_activate;
                    B[12] = Hphone1_TransducerID;
                    B[13] = Bone_TransducerID;
                    // Trimming writes back into SerialNumber, which raises its OnChanged. Twenty
                    // characters fill bytes 24-43 and the NUL goes at byte 44, the last byte that
                    // ReceiveData reads; "ABC" fills bytes 24-26 and puts the NUL at byte 27.
                    if (SerialNumber.Value.Length > 20) { SerialNumber.Value = SerialNumber.Value.Substring(0, 20); }
                    char[] ASCII_serial = SerialNumber.Value.ToCharArray();
                    for (int i = 0; i < ASCII_serial.Length; i++)
                    {
                        // The cast keeps only the low 8 bits of each UTF-16 character, so
                        // characters above U+00FF are altered.
                        B[24 + i] = (byte)ASCII_serial[i];
                    }
                    B[24 + ASCII_serial.Length] = 0x00;
                    // Function 1 adds three fixed trailing bytes, the same ones that G200.C10,
                    // G240.C103 and G240.C170 always send.
                    if (Function == 1)
                    {
                        B[61] = 0xbd;
                        B[62] = 0x4b;
                        B[63] = 0x66;
                    }

                    SendData(B, info.Name);

                }
            }
            /// <summary>
            /// Connection state exchange: Execute sends connectState, and the reply stores the
            /// device's value and clears the busy flag.
            /// </summary>
            public class C1_class : baseCmdClass
            {
                public object obj;
                public Short_class State;
                public Byte_class connectState;
                public Info_class info;
                public C1_class(object _obj)
                {
                    info = (Info_class)_obj;
                    connectState = new Byte_class();
                }
                public void ReceiveData(byte[] B)
                {

                    Echo.Value = RecivedBitInByte(B[2], 1);
                    connectState.Value = B[4];
                    info.DeviceBussy.Value = false;
                }
                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x01; //Cmd    1
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = connectState.Value;
                    SendData(B, info.Name);
                }
            }
            /// <summary>
            /// Error, pressed and released colours as 16-bit values, each sent low byte first.
            /// </summary>
            public class C2_class : baseCmdClass
            {
                public object obj;
                public Short_class State;

                public byte Function;
                public byte ButtonEcho;
                public Short_class Error_Color;
                public Short_class Button_pressed_color;
                public Short_class Button_released_color;

                public Info_class info;
                public C2_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = 0x00;
                    ButtonEcho = 0x00;
                    Error_Color = new Short_class();
                    Button_pressed_color = new Short_class();
                    Button_released_color = new Short_class();
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    Function = B[4];
                    ButtonEcho = B[5];
                    Error_Color.Value = ToShort(B[6], B[7]);
                    Button_pressed_color.Value = ToShort(B[8], B[9]);
                    Button_released_color.Value = ToShort(B[10], B[11]);

                }

                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x02; //Cmd    2
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function;
                    B[5] = ButtonEcho;
                    FromShort(Error_Color.Value, out B[6], out B[7]);
                    FromShort(Button_pressed_color.Value, out B[8], out B[9]);
                    FromShort(Button_released_color.Value, out B[10], out B[11]);

                    SendData(B, info.Name);
                }
            }
            /// <summary>
            /// A function byte and a value flag in bytes 4 and 5, sent as they stand and read back
            /// the same way.
            /// </summary>
            public class C3_class : baseCmdClass
            {
                public object obj;
                public Short_class State;

                public byte Function;
                public byte Value_flag;
                public Info_class info;
                public C3_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = 0x00;
                    Value_flag = 0;
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    Function = B[4];
                    Value_flag = B[5];
                }

                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x03; //Cmd    3
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function;
                    B[5] = Value_flag;

                    SendData(B, info.Name);
                }
            }
            /// <summary>
            /// Same layout as C3, under command 4.
            /// </summary>
            public class C4_class : baseCmdClass
            {
                public object obj;
                public Short_class State;

                public byte Function;
                public byte Value_flag;
                public Info_class info;
                public C4_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = 0x00;
                    Value_flag = 0;
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    Function = B[4];
                    Value_flag = B[5];
                }

                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x04; //Cmd    4
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function;
                    B[5] = Value_flag;

                    SendData(B, info.Name);
                }
            }
            /// <summary>
            /// Reads and writes numbered strings. Most are treated as text, with optional
            /// fixed-position slots described by DynaStringClass; string 3 carries a calibration
            /// record.
            /// </summary>
            public class C8_class : baseCmdClass
            {
                public object obj;
                public Byte_class StringID;
                public String_class Text;
                public event EventHandler OnStringReady;

                /// <summary>
                /// The three slots of string 1 are 19 bytes each, at report offsets 5, 24 and 43,
                /// so they end at byte 61 without overlapping.
                /// </summary>
                public DynaStringClass S1_LeftTransducerSN;
                public DynaStringClass S1_RightTransducerSN;
                public DynaStringClass S1_BoneTransducerSN;

                //struct 3
                public DateTime S3_LastCalibrationDate;
                public string S3_LastCalibrationOperator;
                public byte S3_CalWarningMM;

                /// <summary>
                /// ReceiveData and Execute_WriteString walk this list and act on every entry whose
                /// MainStringNo equals StringID.
                /// </summary>
                public List<DynaStringClass> DynaStringList = new List<DynaStringClass>();

                /// <summary>
                /// Describes one slot of a string report: the string it belongs to, the byte offset
                /// in the whole 64-byte report where it starts, and its length.
                /// </summary>
                public class DynaStringClass
                {
                    private string _Value;
                    private int _MainStringNo;
                    private int _StartIndex;
                    private int _StringLenght;
                    private byte[] _byteArray;
                    public byte[] ByteArray
                    {
                        get { return _byteArray; }
                        set { _byteArray = value; }
                    }
                    public DynaStringClass(int setMainstringNo, int SetStartindex, int SetStringLenght)
                    {
                        _MainStringNo = setMainstringNo;
                        _StartIndex = SetStartindex;
                        _StringLenght = SetStringLenght;
                        _Value = "";
                        _byteArray = new byte[SetStringLenght];
                    }
                    public string Value
                    {
                        get { return _Value; }
                        set { _Value = value; }
                    }
                    public int StartIndex
                    {
                        get
                        {
                            return _StartIndex;
                        }
                    }
                    public int StringLenght
                    {
                        get
                        {
                            return _StringLenght;
                        }
                    }
                    public int MainStringNo
                    {
                        get
                        {
                            return _MainStringNo;
                        }
                    }
                }

                public C8_class(object _obj)
                {
                    obj = _obj;
                    StringID = new Byte_class();
                    Text = new String_class();
                    // The default date until a string 3 reply arrives; GetDateTimeFromBytes falls
                    // back to the same date for bad input.
                    S3_LastCalibrationDate = new DateTime(2000, 1, 1);
                    S3_LastCalibrationOperator = "";
                    S3_CalWarningMM = 0x00;

                    S1_LeftTransducerSN = new DynaStringClass(1, 5, 19);
                    DynaStringList.Add(S1_LeftTransducerSN);
                    S1_RightTransducerSN = new DynaStringClass(1, 24, 19);
                    DynaStringList.Add(S1_RightTransducerSN);
                    S1_BoneTransducerSN = new DynaStringClass(1, 43, 19);
                    DynaStringList.Add(S1_BoneTransducerSN);

                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);

                    // String ID 3 has its own layout: date at bytes 5-10, operator name at 11-35,
                    // calibration warning at 36. Every other ID is taken as plain text.
                    if (B[4] == 0x03)
                    {
                        S3_LastCalibrationDate = GetDateTimeFromBytes(B[5], B[6], B[7], B[8], B[9], B[10]);
                        char[] ASCII_serial = new char[25]; int ASIndex = 0;
                        // The loop copies the 25 bytes (11-35) that Execute_Write_S3 writes; the
                        // name ends at the first NUL.
                        for (int i = 11; i < 36; i++)
                        {
                            ASCII_serial[ASIndex] = (char)B[i];
                            ASIndex++;
                        }
                        S3_LastCalibrationOperator = new string(ASCII_serial).Split('\0')[0];
                        S3_CalWarningMM = B[36];

                    }
                    else
                    {
                        // StringID is set first, so its OnChanged handlers run before Text and the
                        // slots hold the new string.
                        StringID.Value = B[4];
                        char[] ASCII_String = new char[64];

                        // Copies the whole report, header included, so character i of the text is
                        // report byte i; that is why a slot's StartIndex counts from byte 0.
                        for (int i = 0; i < 64; i++)
                        {
                            try
                            {
                                ASCII_String[i] = (char)B[i];

                            }
                            catch (Exception)
                            {
                            }
                        }
                        string tmpString = new string(ASCII_String);
                        // Text first holds the full 64-character image so the slots can be cut
                        // from it, and is then replaced below by the trimmed text. Text.OnChanged
                        // can therefore fire twice for one reply.
                        Text.Value = tmpString;
                        foreach (DynaStringClass item in DynaStringList)
                        {
                            if (StringID.Value == item.MainStringNo)
                            {
                                item.Value = GetMyDynaString(Text.Value, item.StartIndex, item.StringLenght);
                            }
                        }

                        // Text is the string content from byte 5 on, up to its first NUL.
                        Text.Value = tmpString.Substring(5).Split('\0')[0];
                        // Raised only for string IDs other than 3; a string 3 reply updates the S3
                        // fields without raising any event.
                        if (OnStringReady != null)
                        {
                            OnStringReady(this, EventArgs.Empty);
                        }
                    }
                }
                /// <summary>
                /// Source is the 64-character report image; StartIndex plus Lenght must stay within
                /// 64, or Substring throws.
                /// </summary>
                private string GetMyDynaString(string Source, int StartIndex, int Lenght)
                {
                    // A field ends at its first NUL, as the operator name does.
                    string res = Source.Substring(StartIndex, Lenght).Split('\0')[0];

                    return res;
                }

                /// <summary>
                /// Asks for string StringID.Value. The reply, under command 8, comes back through
                /// the dispatcher to ReceiveData above.
                /// </summary>
                public void Execute_ReadStrings()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x08; //Cmd    8
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = StringID.Value;  //StringID

                    SendData(B, ((Info_class)obj).Name);
                }
                /// <summary>
                /// Writes the string 3 record under command 9. The dispatcher routes replies with
                /// command 9 to C9.ReceiveData, not to this class.
                /// </summary>
                public void Execute_Write_S3()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x09; //Cmd    9
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = 0x03;    //StringID

                    // The year is stored as an offset from 2000, and Convert.ToByte throws an
                    // OverflowException for years before 2000 or after 2255. The default
                    // 2000-01-01 00:00:00 becomes 0, 1, 1, 0, 0, 0.
                    DateTimeToBytes(S3_LastCalibrationDate, out B[5], out B[6], out B[7], out B[8], out B[9], out B[10]);
                    char[] ASCII_serial = S3_LastCalibrationOperator.ToCharArray();
                    int index = 11;
                    // Writes 25 operator bytes (11-35), as ReceiveData reads them back.
                    // Names longer than 25 characters are cut off, and shorter ones are padded
                    // with NULs.
                    for (int i = 0; i < 25; i++)
                    {
                        if (i < ASCII_serial.Length)
                        {
                            B[index] = (byte)ASCII_serial[i];
                        }
                        else
                        {
                            B[index] = 0x00;
                        }
                        index++;
                    }
                    B[36] = S3_CalWarningMM;
                    SendData(B, ((Info_class)obj).Name);
                }

                /// <summary>
                /// Writes the slots of string StringID.Value under command 9. Each matching slot
                /// gets the low 8 bits of each character of its value, cut to the slot length and
                /// padded with NULs: "AB" in the slot at 5 gives 'A' at byte 5, 'B' at byte 6 and
                /// zeros at bytes 7-23. A string ID that has no slots sends only the header and the
                /// ID.
                /// </summary>
                public void Execute_WriteString()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x09; //Cmd    9
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = StringID.Value;  //StringID
                    foreach (DynaStringClass item in DynaStringList)
                    {
                        if (StringID.Value == item.MainStringNo)
                        {
                            char[] ASCII_serial = item.Value.ToCharArray();
                            int index = 0;
                            for (int i = item.StartIndex; i < item.StringLenght + item.StartIndex; i++)
                            {
                                if (index < ASCII_serial.Length)
                                {
                                    B[i] = (byte)ASCII_serial[index];
                                    index++;
                                }
                                else
                                {
                                    B[i] = 0x00;
                                }
                            }
                        }
                    }
                    SendData(B, ((Info_class)obj).Name);
                }

            }
            /// <summary>
            /// Free text for a numbered string: up to 57 characters in bytes 5-61, followed by a
            /// NUL.
            /// </summary>
            public class C9_class : baseCmdClass
            {
                public object obj;
                public Byte_class StringID;
                public String_class Text;

                public C9_class(object _obj)
                {
                    obj = _obj;
                    StringID = new Byte_class();
                    Text = new String_class();
                }
                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    StringID.Value = B[4];
                    // The loop fills indexes 0-57 from bytes 5-62, so indexes 58 and 59 stay NUL;
                    // IndexOf below therefore always finds one, and Substring cannot fail.
                    char[] ASCII_String = new char[60]; int ASIndex = 0;
                    for (int i = 5; i < 63; i++)
                    {
                        try
                        {
                            ASCII_String[ASIndex] = (char)B[i];

                        }
                        catch (Exception)
                        {
                        }
                        ASIndex++;
                    }
                    string tmpString = new string(ASCII_String);
                    Text.Value = tmpString.Substring(0, tmpString.IndexOf('\0'));
                }
                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x09; //Cmd    9
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = StringID.Value;  //StringID
                    // Longer text is cut to 57 characters and written back into Text, which raises
                    // its OnChanged; the NUL then lands at byte 62 at most.
                    if (Text.Value.Length > 57) { Text.Value = Text.Value.Substring(0, 57); }
                    char[] stringData = Text.Value.ToCharArray();
                    for (int i = 0; i < stringData.Length; i++)
                    {
                        B[5 + i] = (byte)stringData[i];
                    }
                    B[stringData.Length + 5] = 0x00;
                    // Cleared after encoding, so OnChangedBoolean tells callers whether Text has
                    // changed since this send.
                    Text.OnChangedBoolean = false;

                    SendData(B, ((Info_class)obj).Name);
                }
            }
            /// <summary>
            /// Reads the device's unique ID string and two 32-bit chip IDs.
            /// </summary>
            public class C10_class : baseCmdClass
            {
                public object obj;
                public String_class UniqueID;
                public int ChipID;
                public int ChipID_Ext;

                public C10_class(object _obj)
                {
                    obj = _obj;
                    UniqueID = new String_class();
                }
                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    // Takes bytes 5-19 as 15 characters as they are, NULs included; the text is
                    // not cut at a terminator.
                    char[] ASCII_String = new char[15];
                    for (int i = 0; i < 15; i++)
                    {
                        ASCII_String[i] = (char)B[i + 5];
                    }
                    UniqueID.Value = new string(ASCII_String);
                    // Little-endian: bytes 20-23 give ChipID and bytes 24-27 give ChipID_Ext.
                    ChipID = ToInt(B[20], B[21], B[22], B[23]);
                    ChipID_Ext = ToInt(B[24], B[25], B[26], B[27]);

                }
                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x0A; //Cmd    10
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[61] = 0xbd;
                    B[62] = 0x4b;
                    B[63] = 0x66;

                    SendData(B, ((Info_class)obj).Name);
                }
            }
            /// <summary>
            /// Sets one LED colour, sent in blue, green, red order in bytes 24-26. new Color()
            /// starts as Color.Empty, whose channels are all zero.
            /// </summary>
            public class C20_class : baseCmdClass
            {
                public object obj;
                public bool ForceCommandThrough;
                public System.Drawing.Color LedColor;
                public Info_class info;
                public C20_class(object _obj)
                {
                    info = (Info_class)_obj;
                    LedColor = new System.Drawing.Color();
                }

                /// <summary>
                /// Only the echo bit is taken from the reply.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                }

                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x14; //Cmd    20
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[24] = LedColor.B;
                    B[25] = LedColor.G;
                    B[26] = LedColor.R;

                    SendData(B, info.Name);
                }
            }
            /// <summary>
            /// Idle and pressed colours, each sent as blue, green, red in bytes 6-8 and 10-12.
            /// ReceiveData reads them in the same order and builds opaque colours, so a sent colour
            /// reads back unchanged apart from its alpha.
            /// </summary>
            public class C21_class : baseCmdClass
            {
                public object obj;
                public bool ForceCommandThrough;
                public System.Drawing.Color IdleColor;
                public System.Drawing.Color ButtonPressedColor;
                public Info_class info;
                public byte Function;
                public C21_class(object _obj)
                {
                    info = (Info_class)_obj;
                    IdleColor = new System.Drawing.Color();
                    Function = 0x00;
                    ButtonPressedColor = new System.Drawing.Color();
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    Function = B[4];
                    IdleColor = System.Drawing.Color.FromArgb((int)B[8], (int)B[7], (int)B[6]);
                    ButtonPressedColor = System.Drawing.Color.FromArgb((int)B[12], (int)B[11], (int)B[10]);

                }

                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x15; //Cmd    21
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function;
                    B[6] = IdleColor.B;
                    B[7] = IdleColor.G;
                    B[8] = IdleColor.R;
                    B[10] = ButtonPressedColor.B;
                    B[11] = ButtonPressedColor.G;
                    B[12] = ButtonPressedColor.R;
                    SendData(B, info.Name);

                }
            }
            /// <summary>
            /// Same layout as C21, under command 22.
            /// </summary>
            public class C22_class : baseCmdClass
            {
                public object obj;
                public bool ForceCommandThrough;
                public System.Drawing.Color IdleColor;
                public System.Drawing.Color ButtonPressedColor;
                public Info_class info;
                public byte Function;
                public C22_class(object _obj)
                {
                    info = (Info_class)_obj;
                    IdleColor = new System.Drawing.Color();
                    Function = 0x00;
                    ButtonPressedColor = new System.Drawing.Color();
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);
                    Function = B[4];
                    IdleColor = System.Drawing.Color.FromArgb((int)B[8], (int)B[7], (int)B[6]);
                    ButtonPressedColor = System.Drawing.Color.FromArgb((int)B[12], (int)B[11], (int)B[10]);

                }

                public void Execute()
                {
                    info.DeviceBussy.Value = Echo.Value;

                    byte[] B = new byte[64];
                    B[0] = 0xC8; //Level 200
                    B[1] = 0x16; //Cmd    22
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function;
                    B[6] = IdleColor.B;
                    B[7] = IdleColor.G;
                    B[8] = IdleColor.R;
                    B[10] = ButtonPressedColor.B;
                    B[11] = ButtonPressedColor.G;
                    B[12] = ButtonPressedColor.R;
                    SendData(B, info.Name);

                }
            }

        }

        /// <summary>
        /// Routes one received report by group (byte 0) and command (byte 1) to the matching
        /// command object. Unknown groups and commands are dropped without error. Routing needs at
        /// least two bytes, and most handlers need all 64 to parse the report.
        /// </summary>
        public void ReceiveData(byte[] B)
        {
            #region switch
            switch (B[0])
            {
                case 0x00:
                    if (B[1] == 0x00) { G0.C0.ReceiveData(B); }
                    if (B[1] == 0x01) { G0.C1.ReceiveData(B); }
                    if (B[1] == 0x64) { G0.C100.ReceiveData(B); }
                    break;
                case 0xc8:
                    if (B[1] == 0x00) { G200.C0.ReceiveData(B); }
                    if (B[1] == 0x01) { G200.C1.ReceiveData(B); }
                    if (B[1] == 0x02) { G200.C2.ReceiveData(B); }
                    if (B[1] == 0x03) { G200.C3.ReceiveData(B); }
                    if (B[1] == 0x04) { G200.C4.ReceiveData(B); }
                    if (B[1] == 0x08) { G200.C8.ReceiveData(B); }
                    if (B[1] == 0x09) { G200.C9.ReceiveData(B); }
                    if (B[1] == 0x0A) { G200.C10.ReceiveData(B); }
                    if (B[1] == 0x14) { G200.C20.ReceiveData(B); }
                    if (B[1] == 0x15) { G200.C21.ReceiveData(B); }
                    if (B[1] == 0x16) { G200.C22.ReceiveData(B); }
                    break;

                case 0xF0:
                    if (B[1] == 0x14) { G240.C20.ReceiveData(B); }
                    if (B[1] == 0x15) { G240.C21.ReceiveData(B); }
                    if (B[1] == 0x16) { G240.C22.ReceiveData(B); }
                    if (B[1] == 0x19) { G240.C25.ReceiveData(B); }
                    if (B[1] == 0x1A) { G240.C26.ReceiveData(B); }
                    if (B[1] == 0x28) { G240.C40.ReceiveData(B); }
                    if (B[1] == 0x3C) { G240.C60.ReceiveData(B); }
                    if (B[1] == 0x64) { G240.C100.ReceiveData(B); }
                    if (B[1] == 0x65) { G240.C101.ReceiveData(B); }
                    if (B[1] == 0x67) { G240.C103.ReceiveData(B); }
                    if (B[1] == 0xAA) { G240.C170.ReceiveData(B); }
                    if (B[1] == 0xC8) { G240.C200.ReceiveData(B); }
                    break;

                case 0xFA:
                    if (B[1] == 0x3C) { G250.C60.ReceiveData(B); }
                    if (B[1] == 0x3D) { G250.C61.ReceiveData(B); }
                    if (B[1] == 0x50) { G250.C80.ReceiveData(B); }
                    // Command 0x50 in group 0xFA goes to both C80 and C80_alt, C80 first; each
                    // parses the same bytes with its own layout.
                    if (B[1] == 0x50) { G250.C80_alt.ReceiveData(B); }
                    if (B[1] == 0x51) { G250.C81.ReceiveData(B); }
                    if (B[1] == 0x5A) { G250.C90.ReceiveData(B); }
                    if (B[1] == 0x5B) { G250.C91.ReceiveData(B); }
                    if (B[1] == 0x5C) { G250.C92.ReceiveData(B); }
                    if (B[1] == 0x66) { G250.C102.ReceiveData(B); }
                    if (B[1] == 0x78) { G250.C120.ReceiveData(B); }
                    if (B[1] == 0x79) { G250.C121.ReceiveData(B); }
                    if (B[1] == 0x82) { G250.C130.ReceiveData(B); }
                    break;

                default:
                    break;
            }
            #endregion
        }

        /// <summary>
        /// The same reference, both null included, counts as equal, and a single null as not equal.
        /// Otherwise the lengths are compared, then each element with the default comparer.
        /// </summary>
        private static bool ArraysEqual<T>(T[] a1, T[] a2)
        {
            if (ReferenceEquals(a1, a2))
                return true;

            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a1.Length; i++)
            {
                if (!comparer.Equals(a1[i], a2[i])) return false;
            }
            return true;
        }
        
        /// <summary>
        /// Group 240 (report byte 0 = 0xF0): measurements, inputs, firmware transfer and device
        /// errors. Most of its commands report completion through a Callback field, which is
        /// invoked after the reply's values are stored.
        /// </summary>
        public class G240_class
        {
            public bool ForceCommandThrough;
            public C20_class C20;
            public C21_class C21;
            public C22_class C22;
            public C25_class C25;
            public C26_class C26;
            public C40_class C40;
            public C60_class C60;
            public C100_class C100;
            public C101_class C101;
            public C103_class C103;
            public C170_class C170;
            public C200_class C200;
            public G240_class(object _obj)
            {
                C20 = new C20_class(_obj);
                C21 = new C21_class(_obj);
                C22 = new C22_class(_obj);
                C25 = new C25_class(_obj);
                C26 = new C26_class(_obj);
                C40 = new C40_class(_obj);
                C60 = new C60_class(_obj);
                C100 = new C100_class(_obj);
                C101 = new C101_class(_obj);
                C103 = new C103_class(_obj);
                C170 = new C170_class(_obj);
                C200 = new C200_class(_obj);
            }
            /// <summary>
            /// Same rules as the outer ArraysEqual.
            /// </summary>
            private static bool ArraysEqual<T>(T[] a1, T[] a2)
            {
                if (ReferenceEquals(a1, a2))
                    return true;

                if (a1 == null || a2 == null)
                    return false;

                if (a1.Length != a2.Length)
                    return false;

                EqualityComparer<T> comparer = EqualityComparer<T>.Default;
                for (int i = 0; i < a1.Length; i++)
                {
                    if (!comparer.Equals(a1[i], a2[i])) return false;
                }
                return true;
            }
            /// <summary>
            /// Plays a tone at Freq through OutputRoute and measures it on InputChannel; the reply
            /// gives the distortion, the level and the measured frequency.
            /// </summary>
            public class C20_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                public float Att0;
                public float Att1;
                public short Freq;
                public byte OutputRoute;
                public byte InputChannel;
                public byte InputGain;
                public float MeasuredDistortion;
                public float MeasuredLevel;
                public short MeasuredFreq;
                public EchoCallback Callback;

                public C20_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x14; //Cmd    20
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    // Tenths of a decibel, truncated toward zero: -12.37 dB becomes -123, written
                    // as 0x85 then 0xFF.
                    dBToBytes(Att0, B, 4);
                    dBToBytes(Att1, B, 6);
                    ShortToBytes(Freq, B, 8);
                    B[10] = OutputRoute;
                    B[11] = InputChannel;
                    B[12] = InputGain;

                    SendData(B, info.Name);
                }

                /// <summary>
                /// Distortion comes in hundredths of a percent and level in tenths of a dB. The
                /// callback runs after all three fields are set and stays assigned for later
                /// replies, unlike in C100, C101 and C103, which clear it.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    MeasuredDistortion = BytesToPercent(B, 20);
                    MeasuredLevel = BytesTodB(B, 22);
                    MeasuredFreq = BytesToShort(B, 24);

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Sends pulses between StartFreq and EndFreq and reads back a flatness figure in
            /// tenths of a dB.
            /// </summary>
            public class C21_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                public float Att0;
                public float Att1;
                public byte NumPulses;
                public byte OutputRoute;
                public byte InputChannel;
                public byte InputGain;
                public short StartFreq;
                public short EndFreq;
                public float MeasuredFlatness;
                public EchoCallback Callback;

                public C21_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x15; //Cmd    21
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    dBToBytes(Att0, B, 4);
                    dBToBytes(Att1, B, 6);
                    B[8] = NumPulses;
                    B[10] = OutputRoute;
                    B[11] = InputChannel;
                    B[12] = InputGain;
                    ShortToBytes(StartFreq, B, 14);
                    ShortToBytes(EndFreq, B, 16);

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    MeasuredFlatness = BytesTodB(B, 20);

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Reads the DC level on one input. The channel and gain sit at bytes 8 and 10 here,
            /// not at 11 and 12 as in C20 and C21.
            /// </summary>
            public class C22_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                public byte InputChannel;
                public byte InputGain;
                public float MeasuredDC;
                public EchoCallback Callback;

                public C22_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x16; //Cmd    22
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[8] = InputChannel;
                    B[10] = InputGain;

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    // Thousandths of a volt: a raw value of 1650 gives 1.65.
                    MeasuredDC = BytesToVolts(B, 20);

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Reads two auxiliary inputs and a button. The request carries only the header. The
            /// reply sets each flag through Boolean_class, so their events fire only on a change.
            /// </summary>
            public class C25_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                public Boolean_class Aux1;
                public Boolean_class Aux2;
                public Boolean_class Button;
                public EchoCallback Callback;

                public C25_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Aux1 = new Boolean_class();
                    Aux2 = new Boolean_class();
                    Button = new Boolean_class();
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x19; //Cmd    25
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    // Aux1 is bit value 1 and Aux2 bit value 2 of byte 4; Button is bit value 1 of
                    // byte 5.
                    if ((B[4] & 0x01) == 1) { Aux1.Value = true; }
                    else { Aux1.Value = false; }

                    if ((B[4] & 0x02) == 2) { Aux2.Value = true; }
                    else { Aux2.Value = false; }

                    if ((B[5] & 0x01) == 1) { Button.Value = true; }
                    else { Button.Value = false; }

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Reads two reference calibration bytes from the device.
            /// </summary>
            public class C26_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                public float IrefCal0;
                public float IrefCal1;
                public EchoCallback Callback;

                public C26_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x1a; //Cmd    26
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    // Each byte is stored with an offset of 128 and a scale of 50: 153 gives 0.5,
                    // 128 gives 0, 0 gives -2.56 and 255 gives 2.54.
                    IrefCal0 = (B[20] - 128) / 50.0F;
                    IrefCal1 = (B[21] - 128) / 50.0F;

                    if (Callback != null) { Callback(); }
                }
            }
            public class C40_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                private short NumBands;
                private short SampleFreq;
                public EchoCallback Callback;

                public C40_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x28; //Cmd    40
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    SendData(B, info.Name);
                }

                /// <summary>
                /// Band count and sample rate come from bytes 4-7 as signed 16-bit values.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    NumBands = BytesToShort(B, 4);
                    SampleFreq = BytesToShort(B, 6);

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Reads the bus voltage from the device.
            /// </summary>
            public class C60_class : baseCmdClass
            {
                public Info_class info;
                public object obj;
                public float MeasuredVBus;
                public EchoCallback Callback;

                public C60_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x3C; //Cmd    60
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    // Thousandths of a volt, from bytes 4-5.
                    MeasuredVBus = BytesToVolts(B, 4);

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Uploads Payload to the device in pieces of 58 bytes, one report per piece.
            /// </summary>
            public class C100_class : baseCmdClass
            {
                public object obj;
                /// <summary>
                /// Set by the caller to the byte count before Execute. Each report lowers it by 58,
                /// so it ends at zero or below.
                /// </summary>
                public short RemainingBytes;
                public byte[] Payload = new byte[512];
                public bool SyncError;
                public int Checksum;
                public EchoCallback Callback;
                public Info_class info;
                public C100_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                /// <summary>
                /// Each report carries the count still to go in bytes 4-5 and the next payload
                /// bytes in 6-63. For 120 bytes: report 1 says 120 and carries Payload 0-57, report
                /// 2 says 62 and carries 58-115, and report 3 says 4 and carries 116-173. The count
                /// then reaches -54 and the loop ends. The do-while sends at least one report, even
                /// for a count of zero or less.
                /// </summary>
                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x64; //Cmd    100
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    int i = 0;
                    do
                    {
                        FromShort(RemainingBytes, out B[4], out B[5]);
                        for (int k = 0; k < 58; k++)
                        {
                            B[k + 6] = Payload[i++];
                            // Stops at the end of the 512-byte Payload. With that size the count
                            // can be at most 522 (nine reports), since a tenth pass would read
                            // Payload[512] and throw.
                            if (i >= Payload.Length) { break; }
                        }
                        RemainingBytes -= 58;
                        SendData(B, info.Name);

                    } while (RemainingBytes > 0);

                }

                /// <summary>
                /// A 1 in byte 4 means SyncError, and the checksum is little-endian in bytes 10-13.
                /// The callback is cleared after one call, so it must be set again before each
                /// Execute whose reply it should see.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    if (B[4] == 0x01) { SyncError = true; }
                    else { SyncError = false; }
                    Checksum = ToInt(B[10], B[11], B[12], B[13]);

                    if (Callback != null) { Callback(); }
                    Callback = null;
                }
            }
            /// <summary>
            /// Requests a page by number; the reply gives a status byte and a checksum.
            /// </summary>
            public class C101_class : baseCmdClass
            {
                public object obj;
                public short PageNumber;
                public byte Status;
                public int Checksum;
                public EchoCallback Callback;
                public Info_class info;
                public C101_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x65; //Cmd    101
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    FromShort(PageNumber, out B[4], out B[5]);

                    SendData(B, info.Name);

                }

                public void ReceiveData(byte[] B)
                {
                    Status = B[6];
                    Checksum = ToInt(B[10], B[11], B[12], B[13]);

                    if (Callback != null) { Callback(); }
                    Callback = null;
                }
            }
            /// <summary>
            /// Sends Checksum, low byte first, in bytes 10-13 together with the fixed trailing
            /// bytes; the reply gives an error byte.
            /// </summary>
            public class C103_class : baseCmdClass
            {
                public object obj;
                public bool SetSecurityFlag;
                public byte Error;
                public int Checksum;
                public EchoCallback Callback;
                public Info_class info;
                public C103_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0x67; //Cmd    103
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    FromInt32(Checksum, out B[10], out B[11], out B[12], out B[13]);

                    B[61] = 0xbd;
                    B[62] = 0x4b;
                    B[63] = 0x66;

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    Error = B[6];

                    if (Callback != null) { Callback(); }
                    Callback = null;
                }
            }
            /// <summary>
            /// Sends a function code and marks the device busy; the reply echoes the code back and
            /// clears the flag.
            /// </summary>
            public class C170_class : baseCmdClass
            {
                public object obj;
                public Byte_class Function;
                public Info_class info;
                public C170_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = new Byte_class();
                }
                public void Execute()
                {
                    info.DeviceBussy.Value = true;

                    byte[] B = new byte[64];
                    B[0] = 0xF0; //Level 240
                    B[1] = 0xAA; //Cmd    170
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = Function.Value;
                    B[61] = 0xbd;
                    B[62] = 0x4b;
                    B[63] = 0x66;
                    SendData(B, info.Name);
                }
                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    info.DeviceBussy.Value = false;
                }
            }
            /// <summary>
            /// Receives an error report from the device under command 200; this class has no
            /// Execute.
            /// </summary>
            public class C200_class : baseCmdClass
            {
                public object obj;
                public byte Errorcode;
                public string ErrorMessage;
                public Info_class info;
                public event EventHandler OnErrorReceived;

                public C200_class(object _obj)
                {
                    info = (Info_class)_obj;
                    ErrorMessage = "";
                }
                public void ReceiveData(byte[] B)
                {
                    // Bytes 5-63 fill 59 of the 60 characters. The message is not cut at a NUL, so
                    // it keeps any trailing zeros plus one extra NUL at the end.
                    char[] ASCII_Error = new char[60];
                    int index = 0;
                    for (int i = 5; i < 64; i++)
                    {
                        ASCII_Error[index] = (char)B[i];
                        index++;
                    }
                    ErrorMessage = new string(ASCII_Error);
                    Errorcode = B[4];
                    // Clearing DeviceBussy lets a wait on a busy command end when the device
                    // answers with an error instead.
                    info.DeviceBussy.Value = false;

                    if (OnErrorReceived != null)
                    {
                        OnErrorReceived(this, EventArgs.Empty);

                    }
                }
            }
        }

        /// <summary>
        /// Takes no arguments: a callback reads its results from the fields of the command object
        /// that invoked it.
        /// </summary>
        public delegate void EchoCallback();
        /// <summary>
        /// Group 250 (report byte 0 = 0xFA): channel parameters, calibration and RETSPL tables,
        /// sweeps and spectrum readings.
        /// </summary>
        public class G250_class
        {
            public C60_class C60;
            public C61_class C61;
            public C80_class C80;
            public C80_class_alt C80_alt;
            public C81_class C81;
            public C90_class C90;
            public C91_class C91;
            public C92_class C92;
            public C102_class C102;
            public C110_class C110;
            public C120_class C120;
            public C121_class C121;
            public C130_class C130;

            public G250_class(object _obj)
            {
                C60 = new C60_class(_obj);
                C61 = new C61_class(_obj);
                C80 = new C80_class(_obj);
                C80_alt = new C80_class_alt(_obj);
                C81 = new C81_class(_obj);
                C90 = new C90_class(_obj);
                C91 = new C91_class(_obj);
                C92 = new C92_class(_obj);
                C102 = new C102_class(_obj);
                C110 = new C110_class(_obj);
                C120 = new C120_class(_obj);
                C121 = new C121_class(_obj);
                C130 = new C130_class(_obj);
            }
            private static bool ArraysEqual<T>(T[] a1, T[] a2)
            {
                if (ReferenceEquals(a1, a2))
                    return true;

                if (a1 == null || a2 == null)
                    return false;

                if (a1.Length != a2.Length)
                    return false;

                EqualityComparer<T> comparer = EqualityComparer<T>.Default;
                for (int i = 0; i < a1.Length; i++)
                {
                    if (!comparer.Equals(a1[i], a2[i])) return false;
                }
                return true;
            }
            /// <summary>
            /// Reads or writes eight signed parameters of one channel.
            /// </summary>
            public class C60_class : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public bool get_set;
                public sbyte[] Param;
                public byte channel;
                public EchoCallback Callback;

                public C60_class(object _obj)
                {
                    Param = new sbyte[8];
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x3C; //Cmd    60
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = 0x00;
                    B[5] = channel;
                    // When get_set is true, byte 4 becomes 1 and the eight parameters go into
                    // bytes 8-15; when false, byte 4 stays 0 and no parameters are sent. The byte
                    // cast keeps the two's-complement pattern, so -3 goes out as 253 and reads
                    // back as -3.
                    if (get_set)
                    {
                        B[4] = 0x01;
                        for (int i = 0; i < 8; i++)
                        {
                            B[i + 8] = (byte)Param[i];
                        }
                    }
                    SendData(B, info.Name);
                }

                /// <summary>
                /// Always overwrites all eight parameters from bytes 8-15, whichever kind of
                /// request was sent.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        Param[i] = (sbyte)B[i + 8];
                    }
                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Reads or writes one signed parameter chosen by ParamIndex, with the same byte 4 rule
            /// as C60; the reply has no callback.
            /// </summary>
            public class C61_class : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public bool get_set;
                public sbyte Param;
                public byte ParamIndex;
                public byte channel;

                public C61_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x3D; //Cmd    61
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[4] = 0x00;
                    B[5] = channel;
                    B[6] = ParamIndex;
                    if (get_set)
                    {
                        B[4] = 0x01;
                        B[8] = (byte)Param;
                    }
                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    Param = (sbyte)B[8];
                }
            }
            /// <summary>
            /// Calibration table of 27 signed 16-bit values in bytes 10-63, sent only when it has
            /// changed or is forced.
            /// </summary>
            public class C80_class : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public Byte_class Function;
                public Byte_class Transducer;
                public Byte_class Ear;
                public Byte_class Input;
                public Short_Array_class Calibration;

                public C80_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = new Byte_class();
                    Transducer = new Byte_class();
                    Ear = new Byte_class();
                    Input = new Byte_class();
                    Calibration = new Short_Array_class();
                }


                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x50; //Cmd    80
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    B[4] = Function.Value;
                    B[5] = Transducer.Value;
                    B[6] = Ear.Value;
                    B[7] = Input.Value;
                    // Two bytes per value, starting at byte 10. Twenty-seven values end exactly at
                    // byte 63, so an assigned array longer than 27 runs past the report and
                    // throws.
                    for (int i = 0; i < Calibration.Values.Length; i++)
                    {
                        ShortToBytes(Calibration.Values[i], B, (i << 1) + 10);
                    }

                    // Keeps the sent report, so an identical next Execute is skipped unless
                    // ForceCommandThrough is set.
                    if (info.ForceCommandThrough || !ArraysEqual<byte>(LastByteArray, B))
                    {
                        SendData(B, info.Name);
                        LastByteArray = B;
                    }
                    info.ForceCommandThrough = false;
                }

                /// <summary>
                /// Builds a new array each time, and Short_Array_class compares references, so
                /// Calibration.OnChanged fires on every reply.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    Transducer.Value = B[5];
                    Ear.Value = B[6];
                    Input.Value = B[7];
                    short[] CFs = new short[27];
                    for (int i = 0; i < 27; i++)
                    {
                        CFs[i] = ToShort(B[(i << 1) + 10], B[(i << 1) + 11]);
                    }
                    Calibration.Values = CFs;
                }
            }
            /// <summary>
            /// A second view of command 80 with a different split: 11 tone values in bytes 10-31,
            /// four EQ noise and speech values in 48-55, and four noise and speech values in 56-63.
            /// Its Execute always sends.
            /// </summary>
            public class C80_class_alt : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public Byte_class Function;
                public Byte_class Transducer;
                public Byte_class Ear;
                public Byte_class Input;
                public short[] calibration_tone_nb = new short[11];
                public short[] calibration_noise_speech = new short[4];
                public short[] calibration_noise_speech_EQ = new short[4];

                public C80_class_alt(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = new Byte_class();
                    Transducer = new Byte_class();
                    Ear = new Byte_class();
                    Input = new Byte_class();
                }


                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x50; //Cmd    80
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    B[4] = Function.Value;
                    B[5] = Transducer.Value;
                    B[6] = Ear.Value;
                    B[7] = Input.Value;

                    for (int i = 0; i < 11; i++)
                    {
                        ShortToBytes(calibration_tone_nb[i], B, (i << 1) + 10);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        ShortToBytes(calibration_noise_speech[i], B, (i << 1) + 56);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        ShortToBytes(calibration_noise_speech_EQ[i], B, (i << 1) + 48);
                    }

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    Transducer.Value = B[5];
                    Ear.Value = B[6];
                    Input.Value = B[7];
                    for (int i = 0; i < 11; i++)
                    {
                        calibration_tone_nb[i] = BytesToShort(B, (i << 1) + 10);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        calibration_noise_speech[i] = BytesToShort(B, (i << 1) + 56);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        calibration_noise_speech_EQ[i] = BytesToShort(B, (i << 1) + 48);
                    }
                }
            }
            /// <summary>
            /// Reads or writes one calibration value, and marks the device busy until the reply
            /// clears the flag.
            /// </summary>
            public class C81_class : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public Byte_class Function;
                public Byte_class Transducer;
                public Byte_class Ear;
                public Byte_class Input;
                public Byte_class Frequency;
                public Byte_class EqFlag;
                public Short_class CalValue;

                public C81_class(object _obj)
                {
                    info = (Info_class)_obj;
                    Function = new Byte_class();
                    Transducer = new Byte_class();
                    Ear = new Byte_class();
                    Input = new Byte_class();
                    Frequency = new Byte_class();
                    EqFlag = new Byte_class();
                    CalValue = new Short_class();
                }


                public void Execute()
                {
                    info.DeviceBussy.Value = true;

                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x51; //Cmd    81
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    B[4] = Function.Value;
                    B[5] = Transducer.Value;
                    B[6] = Ear.Value;
                    B[7] = Input.Value;
                    B[8] = Frequency.Value;
                    B[9] = EqFlag.Value;
                    FromShort(CalValue.Value, out B[10], out B[11]);

                    SendData(B, info.Name);

                    LastByteArray = B;
                }

                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    Transducer.Value = B[5];
                    Ear.Value = B[6];
                    Input.Value = B[7];
                    Frequency.Value = B[8];
                    EqFlag.Value = B[9];
                    CalValue.Value = ToShort(B[10], B[11]);
                    info.DeviceBussy.Value = false;
                }
            }
            /// <summary>
            /// RETSPL table with the same 27-value layout as C80. Its duplicate check does not
            /// consult ForceCommandThrough, so a repeat of the last table sent is never sent again.
            /// </summary>
            public class C90_class : baseCmdClass
            {
                public object obj;
                public Byte_class Function;
                public Byte_class Transducer;
                public Byte_class Ear;
                public Byte_class Input;
                public Short_Array_class RETSPL;

                public C90_class(object _obj)
                {
                    obj = _obj;
                    Function = new Byte_class();
                    Transducer = new Byte_class();
                    Ear = new Byte_class();
                    Input = new Byte_class();
                    RETSPL = new Short_Array_class();
                }


                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x5A; //Cmd    90
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    B[4] = Function.Value;
                    B[5] = Transducer.Value;
                    B[6] = Ear.Value;
                    B[7] = Input.Value;
                    for (int i = 0; i < RETSPL.Values.Length; i++)
                    {
                        int takt = 10;
                        // takt is the offset of the first value, byte 10; value i goes to bytes 10
                        // + 2i and 11 + 2i.
                        FromShort(RETSPL.Values[i], out B[takt + (i * 2)], out B[takt + (i * 2) + 1]);
                    }

                    if (!ArraysEqual<byte>(LastByteArray, B))
                    {
                        SendData(B, ((Info_class)obj).Name);
                        LastByteArray = B;
                    }
                }

                /// <summary>
                /// As in C80, a new array makes RETSPL.OnChanged fire on every reply.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    Transducer.Value = B[5];
                    Ear.Value = B[6];
                    Input.Value = B[7];
                    short[] CFs = new short[27];
                    for (int i = 0; i < 27; i++)
                    {
                        CFs[i] = ToShort(B[(i << 1) + 10], B[(i << 1) + 11]);
                    }
                    RETSPL.Values = CFs;
                }
            }
            /// <summary>
            /// One RETSPL value: transducer, ear, input and frequency in bytes 4-8, and the value
            /// in bytes 10-11.
            /// </summary>
            public class C91_class : baseCmdClass
            {
                public object obj;
                public Byte_class Function;
                public Byte_class Transducer;
                public Byte_class Ear;
                public Byte_class Input;
                public Byte_class Frequency;
                public Short_class RETSPL;

                public C91_class(object _obj)
                {
                    obj = _obj;
                    Function = new Byte_class();
                    Transducer = new Byte_class();
                    Ear = new Byte_class();
                    Input = new Byte_class();
                    Frequency = new Byte_class();
                    RETSPL = new Short_class();
                }


                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x5B; //Cmd    91
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    B[4] = Function.Value;
                    B[5] = Transducer.Value;
                    B[6] = Ear.Value;
                    B[7] = Input.Value;
                    B[8] = Frequency.Value;

                    FromShort(RETSPL.Value, out B[10], out B[11]);
                    if (!ArraysEqual<byte>(LastByteArray, B))
                    {
                        SendData(B, ((Info_class)obj).Name);
                        LastByteArray = B;
                    }
                }

                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    Transducer.Value = B[5];
                    Ear.Value = B[6];
                    Input.Value = B[7];
                    Frequency.Value = B[8];
                    RETSPL.Value = ToShort(B[10], B[11]);
                }
            }
            /// <summary>
            /// Name of a table: up to 49 characters in bytes 10-58, plus a NUL.
            /// </summary>
            public class C92_class : baseCmdClass
            {
                public object obj;
                public Byte_class Function;
                public Byte_class Transducer;
                public Byte_class Input;
                public String_class NameOfTable;

                public C92_class(object _obj)
                {
                    obj = _obj;
                    Function = new Byte_class();
                    Transducer = new Byte_class();
                    Input = new Byte_class();
                    NameOfTable = new String_class();
                }


                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x5C; //Cmd    92
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    B[4] = Function.Value;
                    B[5] = Transducer.Value;
                    B[7] = Input.Value;

                    // Longer names are cut to 49 characters and written back into NameOfTable,
                    // which raises its OnChanged.
                    if (NameOfTable.Value.Length > 49) { NameOfTable.Value = NameOfTable.Value.Substring(0, 49); }
                    char[] ASCII_ID = NameOfTable.Value.ToCharArray();
                    for (int i = 0; i < ASCII_ID.Length; i++)
                    {
                        B[10 + i] = (byte)ASCII_ID[i];
                    }
                    B[ASCII_ID.Length + 10] = 0x00;

                    SendData(B, ((Info_class)obj).Name);
                    LastByteArray = B;
                }

                /// <summary>
                /// Reads 54 characters from bytes 10-63. If none of them is zero, IndexOf returns
                /// -1 and Substring throws an ArgumentOutOfRangeException out of this method.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    Function.Value = B[4];
                    Transducer.Value = B[5];
                    char[] ASCII_String = new char[54];
                    for (int i = 10; i < 64; i++)
                    {
                        try
                        {
                            ASCII_String[i - 10] = (char)B[i];

                        }
                        catch (Exception)
                        {
                        }
                    }
                    string tmpString = new string(ASCII_String);
                    NameOfTable.Value = tmpString.Substring(0, tmpString.IndexOf('\0'));

                }
            }
            /// <summary>
            /// Sends an attenuator range, a channel and a calibration value; the reply stores the
            /// device's copy and sets Completed.
            /// </summary>
            public class C102_class : baseCmdClass
            {
                public object obj;
                public Byte_class Function;
                public Byte_class Mode_SPL_HL;
                public short LowAtt;
                public short HighAtt;
                public byte Channel;
                public byte calvalue;
                public Boolean_class Completed;

                public C102_class(object _obj)
                {
                    obj = _obj;
                    Function = new Byte_class();
                    Mode_SPL_HL = new Byte_class();
                    Completed = new Boolean_class();
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x66; //Cmd    102
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;

                    FromShort(LowAtt, out B[4], out B[5]);
                    FromShort(HighAtt, out B[6], out B[7]);
                    B[8] = Channel;
                    B[10] = calvalue;

                    SendData(B, ((Info_class)obj).Name);
                }

                public void ReceiveData(byte[] B)
                {
                    Echo.Value = RecivedBitInByte(B[2], 1);

                    // Completed is only ever set to true here, so its OnValOn fires for the first
                    // reply only, unless the caller sets it back to false before the next Execute.
                    Completed.Value = true;
                    LowAtt = ToShort(B[4], B[5]);
                    HighAtt = ToShort(B[6], B[7]);
                    Channel = B[8];
                    calvalue = B[10];
                }
            }
            /// <summary>
            /// Sends sweep and pulse settings: frequencies and times as 16-bit values from byte 4,
            /// and the sweep time and repeat flag as single bytes at 12 and 13. The dispatcher has
            /// no case for command 0x6E.
            /// </summary>
            public class C110_class : baseCmdClass
            {
                public Info_class info;
                public short start_freq;
                public short end_freq;
                public short ramp_up_time;
                public short ramp_down_time;
                public byte sweep_time;
                public short pulse_delay;
                public short pulse_width;
                public bool repeat_flag;
                public short repeat_delay;
                public object obj;
                public C110_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x6E; //Cmd    110
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    ShortToBytes(start_freq, B, 4);
                    ShortToBytes(end_freq, B, 6);
                    ShortToBytes(ramp_up_time, B, 8);
                    ShortToBytes(ramp_down_time, B, 10);
                    B[12] = sweep_time;
                    if (repeat_flag) { B[13] = 0x01; }
                    else { B[13] = 0x00; }
                    ShortToBytes(pulse_delay, B, 14);
                    ShortToBytes(pulse_width, B, 16);
                    ShortToBytes(repeat_delay, B, 18);

                    SendData(B, info.Name);
                }
            }
            /// <summary>
            /// Requests a spectrum for one input and frequency index, and reassembles the reply,
            /// which spans several reports, in blk.
            /// </summary>
            public class C120_class : baseCmdClass
            {
                public Info_class info;
                public byte input;
                public byte freq_index;
                public float[] fft_buf;
                public EchoCallback Callback;
                block blk;
                public object obj;
                public C120_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                /// <summary>
                /// Resets blk with block_flag true, so the next reply is taken as the start of a
                /// new block. Replies can only be handled after this, because a reply that arrives
                /// before any Execute finds blk.buf null.
                /// </summary>
                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x78; //Cmd    120
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[7] = input;
                    B[8] = freq_index;
                    blk = new block();
                    blk.block_flag = true;

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    // On the first report the buffer is sized from the total byte count in bytes
                    // 4-5.
                    if (blk.block_flag) { blk.buf = new byte[BytesToShort(B, 4)]; }
                    GetBlock(B, ref blk);
                    // GetBlock sets block_flag again only on the last report, so the conversion
                    // and the callback run once per complete block. Each pair of bytes becomes one
                    // value in hundredths of a dB, so a 200-byte block gives 100 values.
                    if (blk.block_flag)
                    {
                        fft_buf = new float[blk.buf.Length >> 1];
                        for (int i = 0; i < blk.buf.Length >> 1; i++)
                        {
                            fft_buf[i] = BytesTodB100(blk.buf, i << 1);
                        }

                        if (Callback != null) { Callback(); }
                    }
                }
            }
            public class C121_class : baseCmdClass
            {
                public Info_class info;
                public byte input;
                public byte freq_index;
                public float sample_freq_in_use;
                public float sample_freq_response;
                public int num_bands;
                public float generator_level;
                public EchoCallback Callback;
                public object obj;

                public C121_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x79; //Cmd    121
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    B[7] = input;
                    B[8] = freq_index;

                    SendData(B, info.Name);
                }

                /// <summary>
                /// The casts to ushort read both rates as unsigned, so 48000 stays 48000 instead of
                /// turning negative.
                /// </summary>
                public void ReceiveData(byte[] B)
                {
                    sample_freq_in_use = (ushort)BytesToShort(B, 10);
                    sample_freq_response = (ushort)BytesToShort(B, 12);
                    num_bands = (BytesToShort(B, 14));
                    // Hundredths of a decibel.
                    generator_level = BytesTodB100(B, 16);

                    if (Callback != null) { Callback(); }
                }
            }
            /// <summary>
            /// Sends a time value and reads back the left and right levels in hundredths of a
            /// decibel.
            /// </summary>
            public class C130_class : baseCmdClass
            {
                public object obj;
                public Info_class info;
                public short time;
                public float dB_left;
                public float dB_right;
                public EchoCallback Callback;

                public C130_class(object _obj)
                {
                    info = (Info_class)_obj;
                }

                public void Execute()
                {
                    byte[] B = new byte[64];
                    B[0] = 0xFA; //Level 250
                    B[1] = 0x82; //Cmd    130
                    B[2] = SetBitInByte(Echo.Value, B[2], 1); //Echo 
                    B[3] = 0xC9;
                    ShortToBytes(time, B, 4);

                    SendData(B, info.Name);
                }

                public void ReceiveData(byte[] B)
                {
                    dB_left = BytesTodB100(B, 4);
                    dB_right = BytesTodB100(B, 6);

                    if (Callback != null) { Callback(); }
                }
            }
        }


        /// <summary>
        /// Little-endian, with byte1 as the low byte: (0x90, 0x01) gives 400. A high byte of 0x80
        /// or more gives a negative value, for example (0x00, 0xFF) gives -256.
        /// </summary>
        private static short ToShort(byte byte1, byte byte2)
        {
            return (short)((byte2 << 8) | byte1);
        }

        /// <summary>
        /// Little-endian, from byte1 (lowest) to byte4 (highest).
        /// </summary>
        private static int ToInt(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            return (byte4 << 24) | (byte3 << 16) | (byte2 << 8) | byte1;
        }

        /// <summary>
        /// The year is a two-digit offset from 2000. Any combination that DateTime rejects, such as
        /// month 0 or 30 February, falls back to 2000-01-01 00:00:00 instead of throwing.
        /// </summary>
        private static DateTime GetDateTimeFromBytes(byte YY, byte MM, byte DD, byte hh, byte mm, byte ss)
        {
            DateTime _dt;
            int _yyyy = 2000 + YY;
            try
            {
                _dt = new DateTime(_yyyy, MM, DD, hh, mm, ss);
            }
            catch
            {
                _dt = new DateTime(2000, 1, 1, 0, 0, 0);
            }

            return _dt;
        }

        /// <summary>
        /// Inverse of GetDateTimeFromBytes; Convert.ToByte throws an OverflowException when Year -
        /// 2000 is outside 0-255.
        /// </summary>
        private static void DateTimeToBytes(DateTime _dt, out byte YY, out byte MM, out byte DD, out byte hh, out byte mm, out byte ss)
        {
            YY = Convert.ToByte(_dt.Year - 2000);
            MM = Convert.ToByte(_dt.Month);
            DD = Convert.ToByte(_dt.Day);
            hh = Convert.ToByte(_dt.Hour);
            mm = Convert.ToByte(_dt.Minute);
            ss = Convert.ToByte(_dt.Second);
        }

        /// <summary>
        /// The shift keeps the sign, but the byte cast takes only the low 8 bits: -1 gives 0xFF and
        /// 0xFF, and 400 gives 0x90 and 0x01.
        /// </summary>
        private static void FromShort(short number, out byte byte1, out byte byte2)
        {
            byte2 = (byte)(number >> 8);
            byte1 = (byte)(number & 0xFF);
        }

        /// <summary>
        /// Little-endian split, with byte1 as the lowest byte.
        /// </summary>
        private static void FromInt32(Int32 number, out byte byte1, out byte byte2, out byte byte3, out byte byte4)
        {
            byte4 = (byte)(number >> 24);
            byte3 = (byte)(number >> 16);
            byte2 = (byte)(number >> 8);
            byte1 = (byte)(number & 0xFF);
        }

        /// <summary>
        /// Stores the incoming little-endian value into ExistingAttval only when it differs, and
        /// returns whether it did.
        /// </summary>
        private static bool RecivedAttVal(ref short ExistingAttval, byte LowByte, byte HighByte)
        {
            short IncommingAttVal = AT64_protocol_class.ToShort(LowByte, HighByte);

            if (IncommingAttVal != ExistingAttval)
            {
                ExistingAttval = IncommingAttVal;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// bitNumber is a mask value (1, 2, 4, 8, 16), not a bit position. With a mask of several
        /// bits, all of them must be set for the result to be true.
        /// </summary>
        private static bool RecivedBitInByte(byte InByte, int bitNumber)
        {
            bool resultBit = false;
            if ((InByte & bitNumber) == bitNumber) { resultBit = true; }
            else { resultBit = false; }
            return resultBit;
        }

        /// <summary>
        /// For false, 255 minus the mask clears only those bits (a mask of 4 gives 0xFB); for true,
        /// the mask is ORed in.
        /// </summary>
        private static byte SetBitInByte(bool val, byte InByte, byte bitNumber)
        {
            if (val == false)
            {
                InByte = (byte)(InByte & (255 - bitNumber));
            }
            else
            {
                InByte = (byte)(InByte | bitNumber);
            }
            return InByte;
        }

        /// <summary>
        /// Low byte at pos and high byte at pos + 1; pos + 1 must be inside the array.
        /// </summary>
        private static void ShortToBytes(short s, byte[] b, int pos)
        {
            b[pos] = (byte)(s & 0xFF);
            b[pos + 1] = (byte)(s >> 8);
        }

        /// <summary>
        /// Reverse of ShortToBytes; the result is signed.
        /// </summary>
        private static short BytesToShort(byte[] b, int pos)
        {
            return (short)(b[pos] | (b[pos + 1] << 8));
        }

        /// <summary>
        /// Tenths of a decibel; the cast truncates toward zero.
        /// </summary>
        private static void dBToBytes(float att, byte[] buf, int pos)
        {
            ShortToBytes((short)(att * 10), buf, pos);
        }

        /// <summary>
        /// The signed raw value divided by 10: 0xFF85 (-123) gives -12.3.
        /// </summary>
        private static float BytesTodB(byte[] buf, int pos)
        {
            return BytesToShort(buf, pos) / 10.0F;
        }

        /// <summary>
        /// The signed raw value in hundredths: 1234 gives 12.34 dB.
        /// </summary>
        private static float BytesTodB100(byte[] buf, int pos)
        {
            return BytesToShort(buf, pos) / 100.0F;
        }

        /// <summary>
        /// Hundredths of a percent: 150 gives 1.5.
        /// </summary>
        private static float BytesToPercent(byte[] buf, int pos)
        {
            return BytesToShort(buf, pos) / 100.0F;
        }

        private static float BytesToVolts(byte[] buf, int pos)
        {
            return BytesToShort(buf, pos) / 1000.0F;
        }

        /// <summary>
        /// Reassembly state for a payload spread over several reports. It is a struct, so GetBlock
        /// takes it by ref in order to change the caller's copy.
        /// </summary>
        private struct block
        {
            public byte[] buf;
            public bool block_flag;
            public bool error;
            public int len;
            public int remain;
            public int index;
        }

        /// <summary>
        /// Each report carries the number of bytes still to come in bytes 4-5 and up to 58 data
        /// bytes in bytes 6-63. The first report (block_flag true) fixes len and resets index. Each
        /// later report is expected to satisfy len - remain == index, and error is set otherwise.
        /// </summary>
        private static void GetBlock(byte[] buf, ref block b)
        {
            b.remain = BytesToShort(buf, 4);
            b.error = false;
            if (b.block_flag)
            {
                b.len = b.remain;
                b.index = 0;
                b.block_flag = false;
            }

            // For a 200-byte block the reports say 200, 142, 84 and 26, and index is 0, 58, 116
            // and 174 at this check, so all of them match.
            if (b.len - b.remain != b.index)
            {
                b.error = true;
            }
            // Copying stops once index reaches len, so any bytes in the last report beyond the
            // block are ignored.
            for (int i = 6; i < 64; i++)
            {
                b.buf[b.index++] = buf[i];
                if (b.index >= b.len)
                {
                    break;
                }
            }

            // A remaining count of 58 or less means this report finished the block, so block_flag
            // marks the next report as the start of a new one.
            if (b.remain <= 64 - 6)
            {
                b.block_flag = true;
            }
        }
    }
}
