// API stand-in: a small replacement for the vendor's web API that WebManager reads. It serves the
// devices, their customers and the customers' automatic-test settings from standin-data.json on
// ASP.NET Core's own web server.
using System.Text.Json.Nodes;

namespace VelveNix.Stubs
{
    public static class ApiStandIn
    {
        public static WebApplication Create(string[] args, bool quiet = false)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (quiet)
                builder.Logging.ClearProviders();
            WebApplication app = builder.Build();

            JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "standin-data.json")));
            JsonArray devices = data["devices"].AsArray();
            JsonArray customers = data["customers"].AsArray();

            JsonNode Device(string serial) =>
                devices.FirstOrDefault(d => (string)d["serialNumber"] == serial);
            JsonNode Customer(string serial) =>
                Device(serial) is JsonNode d ? customers.FirstOrDefault(c => (int)c["id"] == (int)d["customerId"]) : null;
            IResult Answer(JsonNode node) =>
                node != null ? Results.Json(node) : Results.NotFound();

            app.MapGet("/api/device/serialnumber/{serial}", (string serial) => Answer(Device(serial)));
            app.MapGet("/api/customer/serialnumber/{serial}", (string serial) => Answer(Customer(serial)));
            app.MapGet("/api/autotestsettings/device/{serial}", (string serial) => Answer(Customer(serial)?["settings"]));
            return app;
        }

        /// <summary>
        /// Starts the stand-in in this process on a free port of 127.0.0.1; its address, ending in
        /// "/api/", is what WebManager.ApiBaseAddress takes.
        /// </summary>
        public static async Task<(WebApplication app, string apiBaseAddress)> StartAsync()
        {
            WebApplication app = Create(new[] { "--urls", "http://127.0.0.1:0" }, true);
            await app.StartAsync();
            return (app, app.Urls.First() + "/api/");
        }

        public static void Main(string[] args)
        {
            Create(args).Run();
        }
    }
}
