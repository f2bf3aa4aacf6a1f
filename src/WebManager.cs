/*
 * Checks network reachability and fetches device-related records from a web API, through one
 * shared instance. CheckForInternetConnectionAsync pings PingHost. The three Get methods join
 * ApiBaseAddress, a fixed path and the serial number into a URL and deserialize the JSON reply.
 * Each request uses a new HttpClient that is disposed once the await completes.
 */
using VelveNix.BusinessLogic.Concepts;
using System.Net.Http.Json;
using System.Net.NetworkInformation;

namespace VelveNix.BusinessLogic
{
    public class WebManager
    {

        static readonly WebManager _instance = new WebManager();

        /// <summary>
        /// Instance for WebManager which is a Singleton
        /// </summary>
        public static WebManager GetInstance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Base address of the web API that GetAutoTestSetting, GetCustomer and GetDevice call.
        /// </summary>
        public string ApiBaseAddress { get; set; } = "https://api.quadetor.example/api/";

        /// <summary>
        /// Host that CheckForInternetConnectionAsync pings.
        /// </summary>
        public string PingHost { get; set; } = "google.com";

        public async Task<bool> CheckForInternetConnectionAsync()
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Ping.Send blocks, so it runs on a thread-pool thread, and the 1000 ms
                    // timeout bounds the wait. Any status other than Success, including TimedOut,
                    // counts as offline.
                    PingReply reply = await Task.Run(() => ping.Send(PingHost, 1000));
                    return reply.Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }


        /// <summary>
        /// Catches every exception, so a network failure, a non-success status or bad JSON comes
        /// back as null, the same as a JSON null body.
        /// </summary>
        public async Task<AutoTestSettings?> GetAutoTestSetting(string serialnumber)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    return await client.GetFromJsonAsync<AutoTestSettings>(ApiBaseAddress + "autotestsettings/device/" + serialnumber);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("En fejl opstod: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetAutoTestSetting, this method and GetDevice catch nothing: network errors,
        /// non-success status codes and JSON errors reach the caller as exceptions.
        /// </summary>
        public async Task<Customer?> GetCustomer(string serialNumber)
        {
            using (HttpClient client = new HttpClient())
            {
                return await client.GetFromJsonAsync<Customer>(ApiBaseAddress + "customer/serialnumber/" + serialNumber);
            }
        }

        public async Task<Device?> GetDevice(string serialNumber)
        {
            using (HttpClient client = new HttpClient())
            {
                return await client.GetFromJsonAsync<Device>(ApiBaseAddress + "device/serialnumber/" + serialNumber);
            }
        }
    }
}
