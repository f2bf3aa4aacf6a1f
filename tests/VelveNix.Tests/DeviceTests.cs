/*
 * Drives UsbCommunicationManager and the AT64_protocol_class singleton against a device object
 * attached for each test. The tests cover the connect handshake, unsupported-device handling,
 * disconnecting and reconnecting, web connect, and reading and writing protocol groups. Commands
 * go out through the protocol classes, and the test then awaits Sync, after which the replies to
 * everything sent earlier have been applied. Connect raises the USB connected event and waits for
 * DeviceConnectedAndReadyToUse. Handlers added to the shared events are removed in finally blocks,
 * and every wait is bounded by Wait.
 */
using VelveNix.AT64_Components;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;
using VelveNix.Stubs;
using VelveNix.UsbServices;

namespace VelveNix.Tests;

[Collection("Singletons")]
public class DeviceTests : IDisposable
{
    /// <summary>
    /// Upper bound for every awaited event. WaitAsync throws TimeoutException once it passes, so a
    /// missing reply fails the test instead of hanging it.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private readonly UsbCommunicationManager _usb = UsbCommunicationManager.GetInstance;
    private readonly AT64_protocol_class _at64 = AT64_protocol_class.GetImstance_D1;
    private readonly AT64DeviceStandIn _device;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with a freshly attached
    /// device holding these thresholds, and Dispose releases it afterwards.
    /// </summary>
    public DeviceTests()
    {
        int[] left = { 10, 10, 15, 15, 25, 25, 30, 30, 35, 40, 45 };
        int[] right = { 15, 15, 20, 20, 20, 25, 25, 30, 40, 45, 50 };
        _device = new AT64DeviceStandIn("VX-1001", left, right);
        _device.Attach();
    }

    public void Dispose()
    {
        _device.Dispose();
    }

    private async Task Connect()
    {
        // Continuations run asynchronously, so the test does not resume on the thread that raises
        // the event, inside the manager's own call.
        TaskCompletionSource ready = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // TrySetResult tolerates the event firing more than once.
        EventHandler handler = (s, e) => ready.TrySetResult();
        // Subscribed before raising, so a ready event fired during RaiseUsbConnectedEvent itself
        // is not missed.
        _usb.DeviceConnectedAndReadyToUse += handler;
        try
        {
            _usb.RaiseUsbConnectedEvent();
            await ready.Task.WaitAsync(Wait);
        }
        finally
        {
            // Removed even after a timeout, because the manager is shared and a leftover handler
            // would outlive this test.
            _usb.DeviceConnectedAndReadyToUse -= handler;
        }
    }

    /// <summary>
    /// Completes once the device has answered everything sent before, since it answers in order:
    /// the echo flag of G200 C10 is set on sending and cleared by the device's reply.
    /// </summary>
    private Task Sync()
    {
        AT64_protocol_class.Boolean_class echo = _at64.G200.C10.Echo;
        TaskCompletionSource replied = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Declared first so the lambda can refer to itself and unsubscribe on the first OnValOff,
        // leaving no handler on the shared flag.
        EventHandler handler = null;
        handler = (s, e) => { echo.OnValOff -= handler; replied.TrySetResult(); };
        echo.Value = true;
        echo.OnValOff += handler;
        _at64.G200.C10.Execute();
        return replied.Task.WaitAsync(Wait);
    }

    [Fact]
    public async Task ConnectingRunsTheHandshakeAndLeavesTheDefaultSettings()
    {
        int raised = 0;
        EventHandler count = (s, e) => raised++;
        _usb.DeviceConnectedAndReadyToUse += count;
        try
        {
            await Connect();
            // Gives a second DeviceConnectedAndReadyToUse time to arrive, so the count below would
            // catch a repeated raise.
            await Task.Delay(200);
        }
        finally
        {
            _usb.DeviceConnectedAndReadyToUse -= count;
        }

        // Connect adds its own handler separately, so this handler counts each raise only once.
        Assert.Equal(1, raised);
        Assert.True(_usb.DeviceFoundAndReadyToUse);
        Assert.Equal("VX-1001", _usb.connectionStatus);
        Assert.Equal("#82bf33", _usb.connectionColor);
        Assert.Equal("2.15", _at64.G200.C0.FW_version_freindly_string);
        // The handshake fills the session's AutoTestSettings, and these are the defaults expected
        // after connecting.
        AutoTestSettings settings = SessionManager.GetInstance.AutoTestSettings;
        Assert.Equal(1, settings.Autotesttype);
        Assert.Equal(20, settings.StartLevel);
        Assert.Equal(70, settings.MaxLevel);
        Assert.Equal(1000, settings.MinRandomInterval);
        Assert.Equal(1000, settings.ToneLength);
        Assert.All(settings.FrequencyChoice, on => Assert.True(on));
        Assert.Equal(new[] { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 }, settings.Frequencies);
    }

    [Fact]
    public void DeviceVerificationSendsANegativeListPairToRaiseUnsupportedDevice()
    {
        QuadetorDeviceVerification verification = _usb.deviceVerification;
        // A pair counts as listed when a single entry matches both the vendor id and the product
        // id.
        bool Listed(IEnumerable<ProVendorListClass> list, int vid, int pid) => list.Any(d => d.VendorId == vid && d.ProductId == pid);

        // The attached device's ids must be in the positive list and the 12579/4661 pair in the
        // negative list, while an arbitrary pair is in neither.
        Assert.True(Listed(verification.QuadetorUsbPositiveReadOnly, _device.VendorId, _device.ProductId));
        Assert.True(Listed(verification.QuadetorUsbNegativeReadOnly, 12579, 4661));
        Assert.False(Listed(verification.QuadetorUsbPositiveReadOnly, 1234, 5678));
        Assert.False(Listed(verification.QuadetorUsbNegativeReadOnly, 1234, 5678));

        bool raised = false;
        // Records whether DeviceFoundAndReadyToUse is already false while the event runs, so the
        // flag must be cleared before UnsupportetDevice is raised.
        EventHandler handler = (s, e) => raised = !_usb.DeviceFoundAndReadyToUse;
        _usb.UnsupportetDevice += handler;
        _usb.RaiseUnsupportedDevice();
        _usb.UnsupportetDevice -= handler;

        Assert.True(raised);
        Assert.False(_usb.DeviceFoundAndReadyToUse);
        Assert.Equal("blue", _usb.connectionColor);
        Assert.Equal("Tried to connect to unsupported device", _usb.connectionStatus);
    }

    [Fact]
    public async Task DisconnectingClearsTheSessionAndAReconnectIsReadyAgain()
    {
        // Set before connecting, so the handshake reads them from this device.
        _device.TransducerSerials = new[] { "TDH39-1111", "TDH39-1112", "B71-1113" };
        _device.CalibrationOperator = "A. First";
        await Connect();
        // Strings come back padded with NULs to their fixed length, so they are trimmed before
        // comparing.
        Assert.Equal("A. First", _at64.G200.C8.S3_LastCalibrationOperator.TrimEnd('\0'));
        SessionManager session = SessionManager.GetInstance;
        // Non-null session values, so the Null assertions below show that the disconnect cleared
        // them.
        session.Customer = new Customer();
        session.Device = new Device();
        session.CurrentPatient = new Patient("P-1");
        // Loading Danish shows that the disconnect status text is taken from the loaded language.
        // English is restored in finally for the other tests.
        LanguageManager.GetInstance.LoadCurrentLanguage("da");
        try
        {
            _usb.RaiseUsbDisconnectedEvent();

            Assert.False(_usb.DeviceFoundAndReadyToUse);
            Assert.Equal("red", _usb.connectionColor);
            Assert.Equal("Enhed frakoblet", _usb.connectionStatus);
            Assert.Null(session.AutoTestSettings);
            Assert.Null(session.Customer);
            Assert.Null(session.Device);
            Assert.Null(session.CurrentPatient);
        }
        finally
        {
            LanguageManager.GetInstance.LoadCurrentLanguage("en");
        }

        using AT64DeviceStandIn second = new AT64DeviceStandIn("VX-1002", _device.LeftThresholds, _device.RightThresholds);
        // The second device has other serials and another operator, so the asserted name, operator
        // and serial after reconnecting must be this device's own.
        second.TransducerSerials = new[] { "TDH39-2221", "TDH39-2222", "B71-2223" };
        second.CalibrationOperator = "B. Second";
        second.Attach();
        await Connect();
        Assert.True(_usb.DeviceFoundAndReadyToUse);
        Assert.NotNull(session.AutoTestSettings);
        Assert.Equal("VX-1002", _usb.connectionStatus);
        Assert.Equal("B. Second", _at64.G200.C8.S3_LastCalibrationOperator.TrimEnd('\0'));
        Assert.Equal("TDH39-2221", _at64.G200.C8.S1_LeftTransducerSN.Value.TrimEnd('\0'));
    }

    [Fact]
    public async Task WebConnectRunsOnlyOnTheWebPlatform()
    {
        int calls = 0;
        // Counts calls instead of opening a connection.
        _usb.OnWebConnect = () => { calls++; return Task.CompletedTask; };
        try
        {
            // With Desktop the handler is not called, and with Web it is called once.
            _usb.SetPlatform("Desktop");
            await _usb.RaiseUsbWebConnectionEvent();
            Assert.Equal(0, calls);

            _usb.SetPlatform("Web");
            await _usb.RaiseUsbWebConnectionEvent();
            Assert.Equal(1, calls);
        }
        finally
        {
            // Platform and handler are reset because the manager instance is shared with the other
            // tests.
            _usb.SetPlatform(null);
            _usb.OnWebConnect = null;
        }
    }

    [Fact]
    public async Task G0ChannelLevelsFrequencyAndOutputDecodeAsSent()
    {
        AT64_protocol_class.G0_class.C0_class c0 = _at64.G0.C0;
        // The host's copy is changed once the packet is on its way, so only the device's echo
        // can bring the sent values back.
        UsbCommunicationManager.HandleSendCommand send = _usb.OnUsbSendCommand;
        // Runs for each outgoing command. Only a command whose first two bytes are both 0 clears
        // the host copy, and every command is then passed on to the handler that was in place
        // before.
        _usb.OnUsbSendCommand = command =>
        {
            if (command[0] == 0 && command[1] == 0)
            {
                c0.CH1.Att_1.dB = 0;
                c0.CH2.Att_1.dB = 0;
                c0.ToneGenerator.Frequency.Hz = 125;
                c0.CH1.Output_selector.Value = 0;
            }
            return send(command);
        };
        try
        {
            c0.CH1.Att_1.dB = 35;
            // A negative level checks that the sign survives the round trip.
            c0.CH2.Att_1.dB = -10;
            c0.ToneGenerator.Frequency.Hz = 2000;
            c0.CH1.Output_selector.Value = (byte)AT64_protocol_class.OutputEnum.AirConductorRight;
            c0.Execute();
            await Sync();
        }
        finally
        {
            // Restores the original send handler even when Sync times out.
            _usb.OnUsbSendCommand = send;
        }

        Assert.Equal(35, c0.CH1.Att_1.dB);
        Assert.Equal(-10, c0.CH2.Att_1.dB);
        Assert.Equal(2000, c0.ToneGenerator.Frequency.Hz);
        Assert.Equal((byte)AT64_protocol_class.OutputEnum.AirConductorRight, c0.CH1.Output_selector.Value);
    }

    [Fact]
    public async Task StringsWrittenToTheDeviceReadBack()
    {
        AT64_protocol_class.G200_class.C8_class c8 = _at64.G200.C8;
        c8.StringID.Value = 1;
        c8.S1_LeftTransducerSN.Value = "TDH39-4411";
        c8.S1_RightTransducerSN.Value = "TDH39-4412";
        c8.S1_BoneTransducerSN.Value = "B71-0907";
        c8.Execute_WriteString();
        c8.S3_LastCalibrationDate = new DateTime(2026, 3, 2, 10, 30, 0);
        c8.S3_LastCalibrationOperator = "J. Hansen";
        c8.S3_CalWarningMM = 12;
        c8.Execute_Write_S3();

        // Clears the host copies, so only the reads below can bring the values back.
        c8.S1_LeftTransducerSN.Value = c8.S1_RightTransducerSN.Value = c8.S1_BoneTransducerSN.Value = "";
        c8.S3_LastCalibrationDate = default;
        c8.S3_LastCalibrationOperator = "";
        c8.S3_CalWarningMM = 0;
        c8.StringID.Value = 1;
        c8.Execute_ReadStrings();
        // Each read is synced before StringID changes, so the ID 1 reply is applied before ID 3 is
        // requested.
        await Sync();
        Assert.Equal("TDH39-4411", c8.Text.Value);
        c8.StringID.Value = 3;
        c8.Execute_ReadStrings();
        await Sync();

        Assert.Equal("TDH39-4411", c8.S1_LeftTransducerSN.Value.TrimEnd('\0'));
        Assert.Equal("TDH39-4412", c8.S1_RightTransducerSN.Value.TrimEnd('\0'));
        Assert.Equal("B71-0907", c8.S1_BoneTransducerSN.Value.TrimEnd('\0'));
        Assert.Equal(new DateTime(2026, 3, 2, 10, 30, 0), c8.S3_LastCalibrationDate);
        Assert.Equal("J. Hansen", c8.S3_LastCalibrationOperator.TrimEnd('\0'));
        Assert.Equal(12, c8.S3_CalWarningMM);
    }

    [Fact]
    public async Task AG200C4ReplyReachesC4()
    {
        AT64_protocol_class.G200_class.C4_class c4 = _at64.G200.C4;
        // False after Sync shows that a reply cleared C4's own flag.
        c4.Echo.Value = true;
        c4.Execute();
        await Sync();

        Assert.False(c4.Echo.Value);
    }

    [Fact]
    public void LevelAndFrequencyStepsAndTheLevelIndexKeepToTheirTables()
    {
        // A standalone Attenuator_class, not bound to the device, so only its own step tables are
        // used.
        AT64_protocol_class.Attenuator_class att = new AT64_protocol_class.Attenuator_class();
        att.dB = 40;
        // 40 dB sits at index 10 and one index up is 45 dB, so neighbouring indexes are 5 dB apart
        // here.
        Assert.Equal(10, att.Index);
        att.Index++;
        Assert.Equal(45, att.dB);
        // From index 26, each StepDown moves one step: first to 115 dB, then to 110 dB.
        att.Index = 26;
        att.StepDown();
        Assert.Equal(115, att.dB);
        att.StepDown();
        Assert.Equal(110, att.dB);

        AT64_protocol_class.Frequency_class freq = new AT64_protocol_class.Frequency_class();
        // 226 Hz is not a table value. StepDown lands on 125 Hz, the table entry below it, rather
        // than subtracting a fixed step.
        freq.Hz = 226;
        freq.StepDown();
        Assert.Equal(125, freq.Hz);
    }

    [Fact]
    public async Task ACalibrationTableWrittenWithG250C80ReadsBack()
    {
        AT64_protocol_class.G250_class.C80_class c80 = _at64.G250.C80;
        // 27 values from -300 to 662 in steps of 37, so both negative and positive entries have to
        // survive the round trip.
        short[] table = Enumerable.Range(0, 27).Select(i => (short)(i * 37 - 300)).ToArray();
        c80.Function.Value = 1;
        c80.Transducer.Value = 2;
        c80.Ear.Value = 1;
        c80.Input.Value = 0;
        // A copy is sent, so the expected array is never the one Calibration.Values holds.
        c80.Calibration.Values = (short[])table.Clone();
        c80.Execute();
        await Sync();

        // Function 0 with a zeroed table means the values asserted below can only come from the
        // device's reply.
        c80.Function.Value = 0;
        c80.Calibration.Values = new short[27];
        c80.Execute();
        await Sync();

        Assert.Equal(0, c80.Function.Value);
        Assert.Equal(table, c80.Calibration.Values);
    }

    [Fact]
    public async Task AToneAtOrAboveTheListenersThresholdIsAnsweredWithThePatientButton()
    {
        AT64_protocol_class.G0_class.C0_class c0 = _at64.G0.C0;
        List<bool> presses = new List<bool>();
        // Records the flag on each change, so one press and release show up as true, then false.
        EventHandler pressed = (s, e) => presses.Add(_at64.G0.C100.PatientResponse.Value);
        _at64.G0.C100.PatientResponse.OnValChange += pressed;
        try
        {
            async Task Tone(int dB)
            {
                c0.ToneGenerator.Frequency.Hz = 1000;
                c0.CH1.Output_selector.Value = (byte)AT64_protocol_class.OutputEnum.AirConductorLeft;
                c0.CH1.Att_1.dB = (short)dB;
                // Switched on and then off by two commands, giving one tone. Sync waits until the
                // device has answered both.
                c0.CH1.Intr.Value = true;
                c0.Execute();
                c0.CH1.Intr.Value = false;
                c0.Execute();
                await Sync();
            }

            await Tone(20);   // below the left 1000 Hz threshold of 25 dB
            Assert.Empty(presses);

            await Tone(25);
            Assert.Equal(new[] { true, false }, presses);
        }
        finally
        {
            _at64.G0.C100.PatientResponse.OnValChange -= pressed;
        }
    }
}
