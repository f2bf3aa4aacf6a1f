// The example: plays the host (the user interface, which is not part of this repository) on the
// stand-ins of stubs/: handshake with the AT64 device stand-in, settings from the API stand-in,
// the automatic test, the audiogram and report data, and the disconnect.
using Microsoft.AspNetCore.Builder;
using System.Text.Encodings.Web;
using System.Text.Json;
using VelveNix.AT64_Components;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;
using VelveNix.Stubs;
using VelveNix.UsbServices;

// Arguments are read as name-value pairs, so "--serial VX-2 --lang de" gives serial=VX-2 and
// lang=de. Leading dashes are stripped, a repeated name keeps its last value, and an unpaired last
// argument is ignored.
Dictionary<string, string> options = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
string Option(string name, string fallback) => options.GetValueOrDefault(name, fallback);

LanguageManager.GetInstance.LoadCurrentLanguage(Option("lang", "en"));
SessionManager session = SessionManager.GetInstance;
UsbCommunicationManager usb = UsbCommunicationManager.GetInstance;
AT64_protocol_class at64 = AT64_protocol_class.GetImstance_D1;

// 1. The web API: the stand-in in this process, or the one --api names.
WebApplication api = null;
// Without --api, ApiStandIn.StartAsync starts a web server in this process and api holds it so
// that the end of the program can stop it; with --api, api stays null.
string apiAddress = Option("api", null);
if (apiAddress == null)
    (api, apiAddress) = await ApiStandIn.StartAsync();
WebManager.GetInstance.ApiBaseAddress = apiAddress;
Console.WriteLine("API: " + apiAddress);

// 2. The device: recognised by its vendor and product ID, then connected.
string[] ids = Option("device", "1240:59976").Split(':');
// --device must be two decimal integers joined by ':'. Without the colon, ids[1] throws
// IndexOutOfRangeException, and a non-number makes int.Parse throw FormatException.
int vendorId = int.Parse(ids[0]), productId = int.Parse(ids[1]);
string serial = Option("serial", "VX-1001");
// The file must hold a "left" and a "right" array, or the indexer below throws
// KeyNotFoundException. The device looks each threshold up at the position of the tone's frequency
// in AbstractAudiogram._freqs.
Dictionary<string, int[]> listener = JsonSerializer.Deserialize<Dictionary<string, int[]>>(
    File.ReadAllText(Option("listener", Path.Combine(AppContext.BaseDirectory, "listener.json"))));
using AT64DeviceStandIn device = new AT64DeviceStandIn(serial, listener["left"], listener["right"], vendorId, productId)
{
    CalibrationDate = new DateTime(2026, 3, 2),
    CalibrationOperator = "J. Hansen"
};

// A pair on the negative list ends the program before Attach, so no command reaches the device
// object.
if (usb.deviceVerification.QuadetorUsbNegativeReadOnly.Any(d => d.VendorId == vendorId && d.ProductId == productId))
{
    usb.RaiseUnsupportedDevice();
    Console.WriteLine("Device " + vendorId + ":" + productId + ": " + usb.connectionStatus);
    return;
}
// Attach routes UsbCommunicationManager.OnUsbSendCommand into the device's queue before the
// connected event is raised, so commands sent from then on are answered in order.
device.Attach();
// The handler is subscribed before the event is raised, so an event raised inside
// RaiseUsbConnectedEvent is not missed. RunContinuationsAsynchronously keeps the code after the
// await off the thread that raises the event. If the event never comes, the await never returns.
TaskCompletionSource connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
usb.DeviceConnectedAndReadyToUse += (s, e) => connected.TrySetResult();
usb.RaiseUsbConnectedEvent();
await connected.Task;
Console.WriteLine("Connected: " + usb.connectionStatus);

// 3. Device, customer and automatic-test settings from the web API.
try { session.Device = await WebManager.GetInstance.GetDevice(serial); }
catch (HttpRequestException ex) { Console.WriteLine("Device: " + ex.Message); }
// A failed lookup leaves session.Device or session.Customer as it was, which is why the report
// reaches both through ?. and null checks.
try { session.Customer = await WebManager.GetInstance.GetCustomer(serial); }
catch (HttpRequestException ex) { Console.WriteLine("Customer: " + ex.Message); }
// Only a non-null result replaces the session's settings, and an HttpRequestException from this
// call is not caught.
AutoTestSettings settings = await WebManager.GetInstance.GetAutoTestSetting(serial);
if (settings != null)
    session.AutoTestSettings = settings;
else
    Console.WriteLine("No automatic-test settings for " + serial + ": the handshake's defaults are kept.");
settings = session.AutoTestSettings;
Console.WriteLine("Settings: " + settings.Name);

// 4. The automatic test, wired to the device.
AutoTestClass test = new AutoTestClass();
// Names differ between the two classes: ToneLength feeds ToneOnTime, PatientConfirmationsMin feeds
// NeededCorrectAnswer, and PatientConfirmationsMax feeds TotalAnswer.
test.Settings.StartLevel = settings.StartLevel;
test.Settings.MaxLevel = settings.MaxLevel;
test.Settings.MinLevel = settings.MinLevel;
test.Settings.ToneOnTime = settings.ToneLength;
test.Settings.ResponseTime = settings.Responsetime;
test.Settings.RandomMinTime = settings.MinRandomInterval;
test.Settings.RandomMaxTime = settings.MaxRandomInterval;
// CopyTo writes from index 0 into the existing array and throws ArgumentException if
// FrequencyChoice is longer.
settings.FrequencyChoice.CopyTo(test.Settings.AirFrequencyEnabled);
test.Settings.NeededCorrectAnswer = settings.PatientConfirmationsMin;
test.Settings.TotalAnswer = settings.PatientConfirmationsMax;
test.InitMemoTable();
test.InitAutTestTable();

// The timer callback, both button handlers and the start all lock gate, so the state machine runs
// on one thread at a time even though ticks and device replies arrive on other threads.
object gate = new object();
TaskCompletionSource ended = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
// A Timer given only a callback has an infinite due time, so it fires only after
// SetAndStartTimeEvent schedules it. Each schedule fires once.
Timer timer = new Timer(_ => { lock (gate) test.StateMachine(autosender.Timer); });
// Ear 0 selects the left air conductor and any other value selects the right; all three settings
// reach the device in one Execute.
test.SetFreqAndAtt = (dB, freq, ear) =>
{
    at64.G0.C0.ToneGenerator.Frequency.Hz = (short)freq;
    at64.G0.C0.CH1.Att_1.dB = (short)dB;
    at64.G0.C0.CH1.Output_selector.Value = (byte)(ear == 0 ? AT64_protocol_class.OutputEnum.AirConductorLeft : AT64_protocol_class.OutputEnum.AirConductorRight);
    at64.G0.C0.Execute();
};
// The device reacts only when the interrupter goes from off to on, so each on after an off is one
// presentation.
test.SetInterupterOn = (s, e) => { at64.G0.C0.CH1.Intr.Value = true; at64.G0.C0.Execute(); };
test.SetInterupterOff = (s, e) => { at64.G0.C0.CH1.Intr.Value = false; at64.G0.C0.Execute(); };
test.SetAndStartTimeEvent = interval => timer.Change(interval, Timeout.Infinite);
test.KillTimer = (s, e) => timer.Change(Timeout.Infinite, Timeout.Infinite);
test.EndOfTest = (s, e) => ended.TrySetResult();
at64.G0.C100.PatientResponse.OnValOn += (s, e) => { lock (gate) test.ResponseButtonDown(); };
at64.G0.C100.PatientResponse.OnValOff += (s, e) => { lock (gate) test.ResponseButtonUp(); };

// With no patient confirmation asked for, a point never ends after a response.
if (test.Settings.NeededCorrectAnswer < 1)
    Console.WriteLine("The settings ask for no patient confirmation, so the automatic test is not started.");
else
{
    Console.WriteLine("Automatic test: " + test.GetTotalNumbersOfProgressState + " points...");
    lock (gate) test.GoState(ATState.ReadyToStart);
    await ended.Task;
}
timer.Dispose();

// 5. The audiogram and the report data.
string[] Levels(int ear) => session.A1.CurrentAudiogram[ear].Curve.Take(11).Select(p => p.Friendly_dB_Level()).ToArray();
// Takes the first eleven points of the left (0) or right (1) curve. The header prints every entry
// of _freqs, and each column is padded to six characters.
string[] left = Levels(0), right = Levels(1);
Console.WriteLine("Hz     " + string.Concat(AbstractAudiogram._freqs.Select(f => f.ToString().PadLeft(6))));
Console.WriteLine("Left   " + string.Concat(left.Select(l => l.PadLeft(6))));
Console.WriteLine("Right  " + string.Concat(right.Select(l => l.PadLeft(6))));

DateTime birth = DateTime.Parse(Option("birth", "1990-05-17"));
session.CurrentPatient = new Patient(0, "", "", birth, new Name("", Option("first", "Ada"), "", Option("last", "Lovelace")),
    new Address(), "", Option("email", "ada@example.com"), "", "", "", "");
Customer customer = session.Customer;
Dictionary<string, string> recipients = new Dictionary<string, string>();
if (customer != null && customer.CentralEmailBool) recipients["Central"] = customer.CentralEmail;
if (customer != null && customer.PatientEmailBool) recipients["Patient"] = session.CurrentPatient.Email;

// A failed device or customer lookup yields nulls and a customer id of 0. PlatformName is null for
// a pair that is not on the positive list, and TrimEnd drops the '\0' padding of the operator
// field.
ApiModel report = new ApiModel(recipients, session.LeftEarSvgString, session.RightEarSvgString,
    LanguageManager.GetInstance.CurrentLanguage, session.CurrentPatient.Name.FirstName, session.CurrentPatient.Name.LastName,
    birth.ToString("yyyy-MM-dd"), session.CurrentPatient.CalculateAge(), session.CurrentPatient.Email, left, right,
    DateTime.Now.ToString("yyyy-MM-dd HH:mm"), session.Device?.Email, at64.G200.C0.SerialNumber.Value,
    at64.G200.C8.S3_LastCalibrationOperator.TrimEnd('\0'),
    usb.deviceVerification.QuadetorUsbPositiveReadOnly.FirstOrDefault(d => d.VendorId == vendorId && d.ProductId == productId)?.PlatformName,
    session.Device?.LastCalibration.ToString("yyyy-MM-dd"), customer?.Id ?? 0);
Console.WriteLine(JsonSerializer.Serialize(report, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

// 6. The disconnect.
usb.RaiseUsbDisconnectedEvent();
Console.WriteLine("Disconnected: " + usb.connectionStatus);
// api is non-null only when this process started its own server.
if (api != null)
    await api.StopAsync();
