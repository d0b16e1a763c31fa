/*
 * Checks the Wifi helper against the device's real radios and its first network interface. The
 * assembly attribute runs the tests one at a time because both of them change shared radio and
 * association state.
 */
using System.Linq;
using OpenNETCF.Net.NetworkInformation;
using OpenNETCF.WindowsMobile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvaVik.Tests
{
    public class DeviceTests
    {
        private static RadioState StateOf(RadioType type)
        {
            // Single throws when the device has no radio of that type or has several, and either
            // case fails the test.
            return Radios.GetRadios().Single(r => r.RadioType == type).RadioState;
        }

        [Fact]
        public void WifiSwitchesOnlyTheWifiRadio()
        {
            Wifi.DisableWifi();
            Assert.Equal(RadioState.Off, StateOf(RadioType.WiFi));

            Wifi.EnableOnlyWifi();
            Assert.Equal(RadioState.On, StateOf(RadioType.WiFi));
            Assert.Equal(RadioState.Off, StateOf(RadioType.Phone));
            Assert.Equal(RadioState.Off, StateOf(RadioType.Bluetooth));
        }

        [Fact]
        public void ConnectJoinsOnlyAPreferredNetwork()
        {
            // The cast throws unless the first interface is the wireless one.
            var wnet = (WirelessZeroConfigNetworkInterface)NetworkInterface.GetAllNetworkInterfaces()[0];

            Wifi.ConnectToPrefferedWireless("Biuro");
            Assert.Equal("Biuro", wnet.AssociatedAccessPoint);

            // This name is missing from the list checked below, so the existing association stays.
            Wifi.ConnectToPrefferedWireless("Obca");
            Assert.Equal("Biuro", wnet.AssociatedAccessPoint);

            Assert.Equal(new[] { "Kontrola", "Biuro" }, Wifi.GetWirelessList());
        }
    }
}
