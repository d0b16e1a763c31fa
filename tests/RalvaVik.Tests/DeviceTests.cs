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
            var wnet = (WirelessZeroConfigNetworkInterface)NetworkInterface.GetAllNetworkInterfaces()[0];

            Wifi.ConnectToPrefferedWireless("Biuro");
            Assert.Equal("Biuro", wnet.AssociatedAccessPoint);

            Wifi.ConnectToPrefferedWireless("Obca");
            Assert.Equal("Biuro", wnet.AssociatedAccessPoint);

            Assert.Equal(new[] { "Kontrola", "Biuro" }, Wifi.GetWirelessList());
        }

        [Fact]
        public void SavedGateIdIsLoadedBackWithTheRest()
        {
            string url = null, password = null;
            long gateId = 0;
            StartForm.LoadConfigData(ref url, ref gateId, ref password);
            try
            {
                StartForm.SaveConfigData(7);

                string url2 = null, password2 = null;
                long gateId2 = 0;
                StartForm.LoadConfigData(ref url2, ref gateId2, ref password2);
                Assert.Equal(7, gateId2);
                Assert.Equal(url, url2);
                Assert.Equal(password, password2);
            }
            finally
            {
                StartForm.SaveConfigData(gateId);
            }
        }
    }
}
