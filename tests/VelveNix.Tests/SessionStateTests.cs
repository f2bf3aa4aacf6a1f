/*
 * Checks the shared session and instrument singletons and several plain models. It covers ApiModel
 * keeping each constructor argument, the state event and the hex theme text, disconnect clearing
 * online and patient data, per-output pure-tone maxima, the free-field angle mapping and probe
 * setup, and patient age. SessionManager is one object shared across tests and classes. So the
 * class joins the Singletons collection, and every test sets each value it asserts on rather than
 * relying on earlier state.
 */
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

/// <summary>
/// Puts the class in the Singletons collection, which has parallelization disabled, so these tests
/// never run alongside other tests that touch the same singleton instances.
/// </summary>
[Collection("Singletons")]
public class SessionStateTests
{
    /// <summary>
    /// Every test instance gets the same SessionManager object, so values set here persist into
    /// later tests.
    /// </summary>
    private readonly SessionManager _session = SessionManager.GetInstance;

    [Fact]
    public void ApiModelPutsEachConstructorArgumentIntoItsProperty()
    {
        Dictionary<string, string> recipients = new Dictionary<string, string> { ["Central"] = "reports@clinic.example" };
        string[] left = { "20", "25" }, right = { "30", "(70)" };

        ApiModel model = new ApiModel(recipients, "<svg l/>", "<svg r/>", "da", "Karen", "Blixen", "1985-04-17", 41,
            "karen@example.com", left, right, "2026-12-13 10:00", "device@clinic.example", "VX-1001", "J. Hansen", "ATM4",
            "2026-03-02", 7);

        // Assert.Same checks that the model holds the caller's dictionary and arrays themselves,
        // not copies.
        Assert.Same(recipients, model.Recipients);
        Assert.Equal(("<svg l/>", "<svg r/>", "da"), (model.LeftSvgCanvas1String, model.RightSvgCanvas2String, model.ChosenLanguage));
        Assert.Equal(("Karen", "Blixen", "1985-04-17", 41), (model.PatientFirstName, model.PatientLastName, model.PatientBirthday, model.PatientAge));
        Assert.Equal("karen@example.com", model.PatientEmail);
        Assert.Same(left, model.LeftEarDbLevels);
        Assert.Same(right, model.RightEarDbLevels);
        Assert.Equal(("2026-12-13 10:00", "device@clinic.example", "VX-1001"), (model.TimeOfTest, model.DeviceEmail, model.SN));
        Assert.Equal(("J. Hansen", "ATM4", "2026-03-02", 7), (model.Calibrated_By, model.Audiometer, model.Calibration_Date, model.CustomerID));
    }

    [Fact]
    public void StateActionReachesItsSubscriberAndTheThemeShowsAsHex()
    {
        // Starts at a different state than the one raised, so the assertion proves the handler
        // ran.
        ViewState seen = ViewState.internet;
        Action<ViewState> handler = state => seen = state;
        _session.stateAction += handler;
        _session.CallStateAction(ViewState.autotest);
        // Unsubscribing before the assertion keeps the handler off the shared instance even if the
        // assertion fails.
        _session.stateAction -= handler;
        Assert.Equal(ViewState.autotest, seen);

        _session.ColourTheme = 0x82bf33;
        Assert.Equal("82BF33", _session.ColourThemeHex);
        // ColourThemeHex pads to six uppercase hex digits, so 255 becomes 0000FF rather than FF.
        _session.ColourTheme = 255;
        Assert.Equal("0000FF", _session.ColourThemeHex);
    }

    [Fact]
    public void DisposeAtDisconnectClearsTheOnlineAndPatientDataAndKeepsTheAudioSession()
    {
        AudioSession audio = new AudioSession();
        _session.A1 = audio;
        _session.AutoTestSettings = new AutoTestSettings();
        _session.Customer = new Customer();
        _session.Device = new Device();
        _session.CurrentPatient = new Patient("P-1");

        _session.DisposeAtDisconnect();

        Assert.Null(_session.AutoTestSettings);
        Assert.Null(_session.Customer);
        Assert.Null(_session.Device);
        Assert.Null(_session.CurrentPatient);
        // A1 survives the disconnect as the very same instance, while the four online and patient
        // fields above become null.
        Assert.Same(audio, _session.A1);
    }

    [Fact]
    public void MaximumPureToneLevelsFollowTheOutputKind()
    {
        InstrumentManager instrument = InstrumentManager.GetInstance;
        // Index 4 of each array is compared: air and insert phones allow 110 dB there and bone 70
        // dB, while for free field only index 0 is checked, at 85 dB.
        Assert.Equal(110, instrument.CurrentMaxdBLevelPuretone(SignalOutput.AirConductorLeft)[4]);
        Assert.Equal(70, instrument.CurrentMaxdBLevelPuretone(SignalOutput.BoneConductorRight)[4]);
        Assert.Equal(85, instrument.CurrentMaxdBLevelPuretone(SignalOutput.FreeFieldBinaural)[0]);
        Assert.Equal(110, instrument.CurrentMaxdBLevelPuretone(SignalOutput.InsertPhoneRight)[4]);
        // NoSignalOutput yields the very same array object as left air conduction.
        Assert.Same(instrument.CurrentMaxdBLevelPuretone(SignalOutput.AirConductorLeft),
            instrument.CurrentMaxdBLevelPuretone(SignalOutput.NoSignalOutput));
    }

    [Fact]
    public void TheFreeFieldAngleKeepsIndexAndEnumInStepAndProbesAppearAfterInit()
    {
        TransducerManager.Angle angle = new TransducerManager.Angle();
        // Index 1 maps to 45 degrees and Enum 90 degrees maps back to Index 2; an Index of 7
        // leaves Enum at 90 degrees.
        angle.Index = 1;
        Assert.Equal(TransducerManager.enumFreeFieldAngle.Angle_45_Degrees, angle.Enum);
        angle.Enum = TransducerManager.enumFreeFieldAngle.Angle_90_Degrees;
        Assert.Equal(2, angle.Index);
        angle.Index = 7;
        Assert.Equal(TransducerManager.enumFreeFieldAngle.Angle_90_Degrees, angle.Enum);

        // Probes exist only after Init_Tympprobes; probe 2 is then named OP2, and probe 4 is still
        // null.
        Assert.Null(angle.GetTympProbe(2));
        angle.Init_Tympprobes();
        Assert.Equal("OP2", angle.GetTympProbe(2).Name);
        Assert.Null(angle.GetTympProbe(4));
    }

    [Fact]
    public void AgeCountsWholeYearsUpToTheBirthday()
    {
        // Today minus 30 years is exactly the thirtieth birthday, so age is 30; a birth date one
        // day or one month later has not reached that birthday yet, giving 29.
        DateTime thirtyYearsAgo = DateTime.Today.AddYears(-30);
        Assert.Equal(30, new Patient { BirthDate = thirtyYearsAgo }.CalculateAge());
        Assert.Equal(29, new Patient { BirthDate = thirtyYearsAgo.AddDays(1) }.CalculateAge());
        Assert.Equal(29, new Patient { BirthDate = thirtyYearsAgo.AddMonths(1) }.CalculateAge());
    }
}
