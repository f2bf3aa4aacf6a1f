using Microsoft.AspNetCore.Builder;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;
using VelveNix.Stubs;

namespace VelveNix.Tests;

[Collection("Singletons")]
public class WebManagerTests : IAsyncLifetime
{
    private readonly WebManager _web = WebManager.GetInstance;
    /// <summary>
    /// Read when the test class is constructed, before InitializeAsync replaces the address.
    /// </summary>
    private readonly string _apiBaseAddress = WebManager.GetInstance.ApiBaseAddress;
    private readonly string _pingHost = WebManager.GetInstance.PingHost;
    private WebApplication _api;

    public async Task InitializeAsync()
    {
        (_api, _web.ApiBaseAddress) = await ApiStandIn.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _api.StopAsync();
        _web.ApiBaseAddress = _apiBaseAddress;
        _web.PingHost = _pingHost;
    }

    [Fact]
    public async Task AKnownSerialGivesItsDeviceItsCustomerAndTheCustomersSettings()
    {
        Device device = await _web.GetDevice("VX-2002");
        Customer customer = await _web.GetCustomer("VX-2002");
        AutoTestSettings settings = await _web.GetAutoTestSetting("VX-2002");

        // VX-2002 belongs to customer 2, South Care, and the settings' frequency choice must match
        // the one in that customer's own settings.
        Assert.Equal("VX-2002", device.SerialNumber);
        Assert.Equal(2, device.CustomerId);
        Assert.Equal(new DateTime(2025, 9, 18, 14, 30, 0), device.LastCalibration);
        Assert.Equal(2, customer.Id);
        Assert.Equal("South Care", customer.CustomerName);
        Assert.False(customer.CentralEmailBool);
        Assert.Equal("Hughson Westlake", settings.Name);
        Assert.Equal(2, settings.PatientConfirmationsMin);
        Assert.Equal(3, settings.PatientConfirmationsMax);
        Assert.Equal(-10, settings.MinLevel);
        Assert.Equal(customer.Settings.FrequencyChoice, settings.FrequencyChoice);
        Assert.Equal(11, settings.Frequencies.Count);
    }

    [Fact]
    public async Task AnUnknownSerialGivesNoSettingsAndAnErrorForDeviceAndCustomer()
    {
        // The lookups differ on an unknown serial: missing settings come back as null, while a
        // missing device or customer raises HttpRequestException.
        Assert.Null(await _web.GetAutoTestSetting("VX-9999"));
        await Assert.ThrowsAsync<HttpRequestException>(() => _web.GetCustomer("VX-9999"));
        await Assert.ThrowsAsync<HttpRequestException>(() => _web.GetDevice("VX-9999"));
    }

    [Fact]
    public async Task CheckForInternetConnectionPingsThePingHost()
    {
        // The loopback address answers locally, while the reserved .invalid domain never resolves,
        // so the check reports no connection; DisposeAsync restores the original host.
        _web.PingHost = "127.0.0.1";
        Assert.True(await _web.CheckForInternetConnectionAsync());

        _web.PingHost = "nonexistent.invalid";
        Assert.False(await _web.CheckForInternetConnectionAsync());
    }
}
