// AT64 device stand-in: a plain stand-in for the AT64 USB audiometer, not a rebuild of its
// firmware. It attaches to UsbCommunicationManager, answers each 64-byte command the way
// AT64_protocol_class.ReceiveData reads it, and plays a listener who presses the patient button
// when a tone on channel 1 is at or above their threshold.
using System.Text;
using System.Threading.Channels;
using VelveNix.BusinessLogic.Concepts;
using VelveNix.UsbServices;
using static VelveNix.AT64_Components.AT64_protocol_class;

namespace VelveNix.Stubs
{
    public class AT64DeviceStandIn : IDisposable
    {
        private readonly Channel<byte[]> _commands = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
        // Bytes 5-63 of each string written with command 9, by string ID.
        private readonly Dictionary<byte, byte[]> _strings = new Dictionary<byte, byte[]>();
        // Bytes 10-63 of each calibration table written with G250 C80 or C90, by command,
        // transducer, ear and input.
        private readonly Dictionary<(byte, byte, byte, byte), byte[]> _calibration = new Dictionary<(byte, byte, byte, byte), byte[]>();
        private bool _ch1ToneOn;

        /// <param name="leftThresholds">The listener's left-ear thresholds in dB HL, 125 to 8000 Hz.</param>
        /// <param name="rightThresholds">The same for the right ear.</param>
        public AT64DeviceStandIn(string serialNumber, int[] leftThresholds, int[] rightThresholds, int vendorId = 1240, int productId = 59976)
        {
            SerialNumber = serialNumber;
            LeftThresholds = leftThresholds;
            RightThresholds = rightThresholds;
            VendorId = vendorId;
            ProductId = productId;
            Task.Run(AnswerCommands);
        }

        public int VendorId { get; }
        public int ProductId { get; }
        public string SerialNumber { get; }
        public int[] LeftThresholds { get; }
        public int[] RightThresholds { get; }
        public int FirmwareMajor { get; set; } = 2;
        public int FirmwareMinor { get; set; } = 15;
        public string UniqueId { get; set; } = "AT64UID00000001";

        // Strings 1 and 3 as they read before anything is written to them.
        public string[] TransducerSerials { get; set; } = { "", "", "" };
        public DateTime CalibrationDate { get; set; } = new DateTime(2000, 1, 1);
        public string CalibrationOperator { get; set; } = "";
        public byte CalibrationWarningMonths { get; set; }

        /// <summary>
        /// Takes the host's side of the USB link: every command sent through
        /// UsbCommunicationManager.SendData comes here and is answered later, in order.
        /// </summary>
        public void Attach()
        {
            UsbCommunicationManager.GetInstance.OnUsbSendCommand = command =>
            {
                _commands.Writer.TryWrite((byte[])command.Clone());
                return Task.CompletedTask;
            };
        }

        public void Dispose()
        {
            _commands.Writer.TryComplete();
        }

        private async Task AnswerCommands()
        {
            await foreach (byte[] command in _commands.Reader.ReadAllAsync())
            {
                foreach (byte[] reply in Answer(command))
                {
                    try
                    {
                        UsbCommunicationManager.GetInstance.RaiseUsbDataReceived(new DataReceivedEventArgs(reply));
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("AT64 stand-in: the host failed on a reply: " + ex.Message);
                    }
                }
            }
        }

        private List<byte[]> Answer(byte[] command)
        {
            byte[] reply = (byte[])command.Clone();
            reply[2] &= 0xFE;
            List<byte[]> replies = new List<byte[]> { reply };

            switch ((command[0], command[1]))
            {
                case (0x00, 0x00):
                    replies.AddRange(Listen(command));
                    break;
                case (0xC8, 0x00):
                    reply[5] = 31;
                    reply[9] = ToBcd(FirmwareMinor);
                    reply[10] = ToBcd(FirmwareMajor);
                    Array.Clear(reply, 24, 21);
                    Encoding.ASCII.GetBytes(SerialNumber, 0, Math.Min(SerialNumber.Length, 20), reply, 24);
                    break;
                case (0xC8, 0x08):
                    Array.Copy(ReadString(command[4]), 0, reply, 5, 59);
                    break;
                case (0xC8, 0x09):
                    _strings[command[4]] = command[5..];
                    break;
                case (0xC8, 0x0A):
                    Encoding.ASCII.GetBytes(UniqueId.PadRight(15).Substring(0, 15), 0, 15, reply, 5);
                    break;
                case (0xFA, 0x50):
                case (0xFA, 0x5A):
                    var key = (command[1], command[5], command[6], command[7]);
                    if (command[4] == 0)
                        Array.Copy(_calibration.GetValueOrDefault(key, new byte[54]), 0, reply, 10, 54);
                    else
                        _calibration[key] = command[10..];
                    break;
            }
            return replies;
        }

        private byte[] ReadString(byte stringId)
        {
            if (_strings.TryGetValue(stringId, out byte[] stored))
                return stored;

            byte[] s = new byte[59];
            if (stringId == 1)
            {
                // Bytes 5, 24 and 43 of the packet, 19 bytes each.
                for (int i = 0; i < 3; i++)
                    Encoding.ASCII.GetBytes(TransducerSerials[i], 0, Math.Min(TransducerSerials[i].Length, 19), s, i * 19);
            }
            else if (stringId == 3)
            {
                // Date at packet bytes 5-10, operator at 11-35, warning months at 36.
                DateTime d = CalibrationDate;
                new byte[] { (byte)(d.Year - 2000), (byte)d.Month, (byte)d.Day, (byte)d.Hour, (byte)d.Minute, (byte)d.Second }.CopyTo(s, 0);
                Encoding.ASCII.GetBytes(CalibrationOperator, 0, Math.Min(CalibrationOperator.Length, 25), s, 6);
                s[31] = CalibrationWarningMonths;
            }
            return s;
        }

        /// <summary>
        /// When a packet switches channel 1's interrupter on, the listener hears the tone if its
        /// level reaches their threshold for its frequency on the ear the output selector names,
        /// and answers with a press and a release of the patient button (G0 C100).
        /// </summary>
        private List<byte[]> Listen(byte[] command)
        {
            List<byte[]> presses = new List<byte[]>();
            bool toneOn = (command[4] & 1) == 1;
            if (toneOn && !_ch1ToneOn)
            {
                int level = (short)(command[5] | command[6] << 8) / 10;
                int index = Array.IndexOf(AbstractAudiogram._freqs, (short)(command[44] | command[45] << 8));
                int[] thresholds = null;
                if (command[8] == (byte)OutputEnum.AirConductorLeft) thresholds = LeftThresholds;
                if (command[8] == (byte)OutputEnum.AirConductorRight) thresholds = RightThresholds;

                if (thresholds != null && index >= 0 && level >= thresholds[index])
                {
                    presses.Add(PatientButton(true));
                    presses.Add(PatientButton(false));
                }
            }
            _ch1ToneOn = toneOn;
            return presses;
        }

        private static byte[] PatientButton(bool pressed)
        {
            byte[] b = new byte[64];
            b[1] = 0x64;
            b[3] = 0xC9;
            b[4] = (byte)(pressed ? 1 : 0);
            return b;
        }

        private static byte ToBcd(int value)
        {
            return (byte)((value / 10) << 4 | value % 10);
        }
    }
}
