/*
 * Tracks the USB link to the test device through a single shared instance. Received bytes go to
 * the AT64 protocol object and then to subscribers, and outgoing commands go through a delegate
 * that the host assigns. When the host reports a connection, a handshake runs as a chain of steps.
 * Each step sets up a protocol command, subscribes a one-shot handler to that command's reply
 * event and executes it; the handler unsubscribes itself and starts the next step, in the order 1,
 * 2, 15 three times, 50, 100 and finally 200. Step 200 marks the device ready, loads default
 * auto-test settings and raises DeviceConnectedAndReadyToUse, while a disconnect resets the status
 * and drops any handler still waiting.
 */
using VelveNix.AT64_Components;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading.Tasks;

namespace VelveNix.UsbServices
{
    /// <summary>
    /// Carries the raw received bytes; RaiseUsbDataReceived hands the same instance to the protocol
    /// object and to subscribers.
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        public byte[] Data { get; }

        public DataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Holds two fixed lists of vendor and product ID pairs, filled once by the constructor and
    /// exposed only as read-only views.
    /// </summary>
    public class QuadetorDeviceVerification
    {
        private readonly List<ProVendorListClass> QuadetorUsbPositive;
        private readonly List<ProVendorListClass> QuadetorUsbNegative;

        public ReadOnlyCollection<ProVendorListClass> QuadetorUsbPositiveReadOnly => QuadetorUsbPositive.AsReadOnly();
        public ReadOnlyCollection<ProVendorListClass> QuadetorUsbNegativeReadOnly => QuadetorUsbNegative.AsReadOnly();

        public QuadetorDeviceVerification()
        {
            QuadetorUsbPositive = new List<ProVendorListClass>();
            QuadetorUsbNegative = new List<ProVendorListClass>();

            AddPositiveDevices();
            AddNegativeDevices();
        }

        private void AddPositiveDevices()
        {
            QuadetorUsbPositive.Add(new ProVendorListClass(1240, 59976, "ATM4", "A30 eller A50"));
            QuadetorUsbPositive.Add(new ProVendorListClass(1240, 59648, "ATM4", "A60"));
        }

        private void AddNegativeDevices()
        {
            // The same product IDs appear under two vendor IDs, so a match has to compare both
            // numbers.
            QuadetorUsbNegative.Add(new ProVendorListClass(2341, 4662, "TSM400", null));
            QuadetorUsbNegative.Add(new ProVendorListClass(2341, 4660, "USB 100 - 330", null));
            QuadetorUsbNegative.Add(new ProVendorListClass(2341, 4661, "USB350SP, 450", null));
            QuadetorUsbNegative.Add(new ProVendorListClass(12579, 4660, "USB 100 - 330", null));
            QuadetorUsbNegative.Add(new ProVendorListClass(12579, 4661, "USB 100 - 330", null));
            QuadetorUsbNegative.Add(new ProVendorListClass(12579, 4662, "USB 100 - 330", null));
        }
    }

    public class ProVendorListClass
    {
        public int VendorId { get; }
        public int ProductId { get; }
        public string PlatformName { get; }
        public string? AdditionalPlatformName { get; }

        public ProVendorListClass(int vendorId, int productId, string platformName, string? additionalPlatformName)
        {
            VendorId = vendorId;
            ProductId = productId;
            PlatformName = platformName;
            AdditionalPlatformName = additionalPlatformName;
        }
    }

    public class UsbCommunicationManager
    {
        public QuadetorDeviceVerification deviceVerification;
        /// <summary>
        /// Created eagerly and reached through GetInstance; the private constructor keeps it the
        /// only instance.
        /// </summary>
        private static UsbCommunicationManager _instance = new UsbCommunicationManager();

        private UsbCommunicationManager()
        {
            deviceVerification = new QuadetorDeviceVerification();
        }

        private bool _DeviceFoundAndReadyToUse = false;
        /// <summary>
        /// Static fields initialise in declaration order, so _instance is built before SM is set;
        /// the constructor does not read SM.
        /// </summary>
        private static SessionManager SM = VelveNix.BusinessLogic.SessionManager.GetInstance;

        //events
        public event EventHandler UnsupportetDevice;
        public event EventHandler UsbConnectedEvent;
        public event EventHandler UsbDisconnectedEvent;
        /// <summary>
        /// Prints the handlers subscribed to UsbDisconnectedEvent; with none, the ?? yields an
        /// empty array, and only the count 0 is printed.
        /// </summary>
        public void GetSubsForDisconnect()
        {
            Delegate[] d = UsbDisconnectedEvent?.GetInvocationList() ?? new Delegate[0];
            Console.WriteLine("USB Disconnected lengh: " + d.Length);
            foreach (Delegate i in d)
                Console.WriteLine(i.Method.Name);
        }
        public event EventHandler NewDeviceFound;
        public event EventHandler DeviceConnectedAndReadyToUse;
        public void GetSubsForDeviceConnectedAndReady()
        {
            Delegate[] d = DeviceConnectedAndReadyToUse?.GetInvocationList() ?? new Delegate[0];
            Console.WriteLine("USB Connected and ready lengh: " + d.Length);
            foreach (Delegate i in d)
                Console.WriteLine(i.Method.Name);
        }
        public event EventHandler<DataReceivedEventArgs> UsbDataReceivedEvent;
        public void GetSubsForUsbDataReceivedEventy()
        {
            Delegate[] d = UsbDataReceivedEvent?.GetInvocationList() ?? new Delegate[0];
            Console.WriteLine("USB Recieved lengh: " + d.Length);
            foreach (Delegate i in d)
                Console.WriteLine(i.Method.Name);
        }
        public static UsbCommunicationManager GetInstance { get { return _instance; } }
        public AT64_protocol_class AT64_D1 = AT64_protocol_class.GetImstance_D1;
        public bool DeviceFoundAndReadyToUse { get { return _DeviceFoundAndReadyToUse; } }
        public string connectionStatus = "";
        public string connectionColor = "red";
        public HandleSendCommand OnUsbSendCommand { get; set; }

        public delegate Task HandleSendCommand(byte[] command);

        /// <summary>
        /// OnUsbSendCommand must be assigned before the first send; it is invoked without a null
        /// check, and its Task is returned to the caller.
        /// </summary>
        public Task SendData(byte[] command)
        {
            return OnUsbSendCommand.Invoke(command);
        }

        public delegate Task HandleWebConenct();
        public HandleWebConenct OnWebConnect { get; set; }

        /// <summary>
        /// Keeps the ready flag false and sets the status shown for a rejected device before
        /// notifying subscribers.
        /// </summary>
        public void RaiseUnsupportedDevice()
        {
            _DeviceFoundAndReadyToUse = false;
            connectionStatus = "Tried to connect to unsupported device";
            connectionColor = "blue";
            if (UnsupportetDevice != null)
                UnsupportetDevice(this, EventArgs.Empty);
        }

        public void RaiseUsbConnectedEvent()
        {
            // Only starts the handshake; the later steps run from reply events of the protocol
            // object, so this returns before the device is ready.
            InitUSB_Statemachine(1);
        }
        // choose what to do after device is connected and ready
        // if your have custom message make sure to overwrite "connectionStatus"
        private void RaiseDeviceConnectedAndReadyToUse()
        {
            _DeviceFoundAndReadyToUse = true;
            // The serial number held by the protocol object becomes the status text.
            connectionStatus = AT64_D1.G200.C0.SerialNumber.Value;
            // A fresh settings object replaces any earlier one on every connect, with equal
            // minimum and maximum random intervals.
            SM.AutoTestSettings = new AutoTestSettings();
            SM.AutoTestSettings.Autotesttype = 1;
            SM.AutoTestSettings.StartLevel = 20;
            SM.AutoTestSettings.MaxLevel = 70;

            SM.AutoTestSettings.MinRandomInterval = 1000;
            SM.AutoTestSettings.MaxRandomInterval = 1000;
            SM.AutoTestSettings.ToneLength = 1000;
            SM.AutoTestSettings.Responsetime = 1000;
            // Indexes 0 to 10 are switched on, so the list must hold at least eleven entries.
            SM.AutoTestSettings.FrequencyChoice[0] = true;
            SM.AutoTestSettings.FrequencyChoice[1] = true;
            SM.AutoTestSettings.FrequencyChoice[2] = true;
            SM.AutoTestSettings.FrequencyChoice[3] = true;
            SM.AutoTestSettings.FrequencyChoice[4] = true;
            SM.AutoTestSettings.FrequencyChoice[5] = true;
            SM.AutoTestSettings.FrequencyChoice[6] = true;
            SM.AutoTestSettings.FrequencyChoice[7] = true;
            SM.AutoTestSettings.FrequencyChoice[8] = true;
            SM.AutoTestSettings.FrequencyChoice[9] = true;
            SM.AutoTestSettings.FrequencyChoice[10] = true;

            connectionColor = "#82bf33";

            if (DeviceConnectedAndReadyToUse != null)
                DeviceConnectedAndReadyToUse(this, EventArgs.Empty);
        }

        public void RaiseNewDeviceFoundEvent()
        {
            if (NewDeviceFound != null)
                NewDeviceFound(this, EventArgs.Empty);
        }

        public void RaiseUsbDisconnectedEvent()
        {
            _DeviceFoundAndReadyToUse = false;
            // The status text comes from the language manager, and the session is disposed before
            // subscribers hear of the disconnect.
            connectionStatus = LanguageManager.GetInstance.GetItem(1661);
            SessionManager.GetInstance.DisposeAtDisconnect();
            connectionColor = "red";
            // A handshake cut off by the unplug leaves its pending step handler subscribed; the
            // next connect starts again at state 1.
            AT64_D1.G0.C0.Echo.OnValOff -= ReturnState_ReadDeviceId;
            // Removing a handler that is not subscribed does nothing, so these lines can run
            // whatever step the handshake reached.
            AT64_D1.G200.C0.DeviceID.OnChanged -= ReturnState_SetDeviceId;
            AT64_D1.G200.C8.Echo.OnValOff -= ReturnState_ReadStrings;
            AT64_D1.G200.C1.Echo.OnValOff -= ReturnState_SetConnectionStatys;
            AT64_D1.G200.C10.Echo.OnValOff -= ReturnState_GetPartNumber;
            if (UsbDisconnectedEvent != null)
            {
                UsbDisconnectedEvent(this, EventArgs.Empty);
            }
        }

        public void RaiseUsbDataReceived(DataReceivedEventArgs args)
        {
            // The protocol object processes the bytes before subscribers are raised.
            AT64_D1.ReceiveData(args.Data);

            if (UsbDataReceivedEvent != null)
            {
                UsbDataReceivedEvent(this, args);
            }
        }

        public async Task RaiseUsbWebConnectionEvent()
        {
            // Calls OnWebConnect only when the platform set through SetPlatform is "Web" and a
            // handler is assigned; otherwise the returned task completes without doing anything.
            if (CurrentPlatform == "Web")
            {
                if (OnWebConnect != null)
                    await OnWebConnect.Invoke();
            }
            ;
        }

        /// <summary>
        /// Null until SetPlatform is called.
        /// </summary>
        public string CurrentPlatform { get; private set; }
        public void SetPlatform(string platform)
        {
            this.CurrentPlatform= platform;
        }

        public string GetCurrentPlatform()
        {
            return CurrentPlatform;
        }

        #region State Machine
        private int _state;

        /// <summary>
        /// Records the step and sends its command. Each step subscribes its handler before Execute,
        /// so the handler is in place when the reply comes, and the handler removes itself so that
        /// it runs once per command.
        /// </summary>
        private void InitUSB_Statemachine(int NewState)
        {
            _state = NewState;
            switch (_state)
            {
                case 1:
                        // Step 1 configures both channels and asks for an echo; when that echo
                        // turns off, step 2 follows.
                        AT64_D1.G0.C0.CH1.Intr.Value = false;             //Stop Interrupt
                        AT64_D1.G0.C0.CH1.Input_selector_1.Value = 2;
                        AT64_D1.G0.C0.CH2.Intr.Value = false;             //Stop Interrupt
                        AT64_D1.G0.C0.CH2.Input_selector_1.Value = 4;
                        AT64_D1.G0.C0.Echo.Value = true;
                        AT64_D1.G0.C0.Echo.OnValOff += ReturnState_ReadDeviceId;
                        AT64_D1.G0.C0.Execute();
                        break;

                case 2:
                        // Step 2 clears the device ID and waits for DeviceID.OnChanged rather than
                        // for an echo.
                        AT64_D1.G200.C0.DeviceID.Value = 0;
                        AT64_D1.G200.C0.Echo.Value = true;
                        AT64_D1.G200.C0.Function = 0;
                        AT64_D1.G200.C0.DeviceID.OnChanged += ReturnState_SetDeviceId;
                        AT64_D1.G200.C0.Execute();
                        break;

                case 15:
                        // Step 15 reads the string with index ReadStringIndex, and
                        // ReturnState_ReadStrings repeats it until the index reaches 4.
                        AT64_D1.G200.C8.Echo.Value = true;
                        AT64_D1.G200.C8.StringID.Value= ReadStringIndex;
                        AT64_D1.G200.C8.Echo.OnValOff += ReturnState_ReadStrings;
                        AT64_D1.G200.C8.Execute_ReadStrings();
                        break;

                case 50:
                        // Step 50 sends two commands but waits only on the echo of the second.
                        AT64_D1.G200.C20.LedColor = System.Drawing.Color.White;         //select status led color
                        AT64_D1.G200.C20.Execute(); //send DIO status
                        AT64_D1.G200.C1.Echo.Value = true;
                        AT64_D1.G200.C1.connectState.Value = 1;                         //hardware control set to on
                        AT64_D1.G200.C1.Echo.OnValOff += ReturnState_SetConnectionStatys;
                        AT64_D1.G200.C1.Execute();      //send USB status
                        break;

                case 100:
                        // Step 100 runs the G200.C10 command; its echo leads to step 200, which
                        // marks the device ready.
                        AT64_D1.G200.C10.Echo.Value = true;
                        AT64_D1.G200.C10.Echo.OnValOff += ReturnState_GetPartNumber;
                        AT64_D1.G200.C10.Execute();
                        break;

                case 200:
                        RaiseDeviceConnectedAndReadyToUse();
                        break;
            }
        }
        private void ReturnState_ReadDeviceId(object sender, EventArgs e)
        {
            AT64_D1.G0.C0.Echo.OnValOff -= ReturnState_ReadDeviceId;
            InitUSB_Statemachine(2);
        }

        private void ReturnState_SetDeviceId(object sender, EventArgs e)
        {
            AT64_D1.G200.C0.DeviceID.OnChanged -= ReturnState_SetDeviceId;
            // Reset on every handshake, so a reconnect reads the strings from index 1 again.
            ReadStringIndex = 1;
            InitUSB_Statemachine(15);
        }

        private byte ReadStringIndex = 1;
        private void ReturnState_ReadStrings(object sender, EventArgs e)
        {
            AT64_D1.G200.C8.Echo.OnValOff -= ReturnState_ReadStrings;
            // Reads indexes 1, 2 and 3; after the third reply the index becomes 4 and the
            // handshake goes on to step 50.
            ReadStringIndex++;
            if (ReadStringIndex < 4)
            {
                InitUSB_Statemachine(15);
            }
            else
                InitUSB_Statemachine(50);
        }

        private void ReturnState_SetConnectionStatys(object sender, EventArgs e)
        {
            AT64_D1.G200.C1.Echo.OnValOff -= ReturnState_SetConnectionStatys;
            InitUSB_Statemachine(100);
        }

        private void ReturnState_GetPartNumber(object sender, EventArgs e)
        {
            AT64_D1.G200.C10.Echo.OnValOff -= ReturnState_GetPartNumber;               //Set answered meaning device is ready to recieve data
            InitUSB_Statemachine(200);
        }
        #endregion
    }
}
