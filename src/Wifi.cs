/*
 * Switches the device's radios through OpenNETCF and works with the preferred wireless network
 * list of each Wireless Zero Config interface. Every method looks up radios or interfaces afresh
 * on each call and keeps no state between calls. Connecting acts only on an SSID that is already
 * in an interface's preferred list and then blocks for five seconds.
 */
using System;
using System.Collections.Generic;
using OpenNETCF.Net.NetworkInformation;
using OpenNETCF.WindowsMobile;
using System.Threading;

namespace RalvaVik
{
    /// <summary>
    /// Odpowiada za sterowanie WiFi. 
    /// </summary>
    public class Wifi
    {

        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.Wifi");

        /// <summary>
        /// Włącza Wifi
        /// </summary>
        public static void EnableWifi()
        {
            m_Log.Trace("EnableWifi()");

            Radios radios = Radios.GetRadios();

            // Radios of other types are left as they are, whereas EnableOnlyWifi below turns them
            // off.
            foreach (BaseRadio radio in radios)
                if (radio.RadioType == RadioType.WiFi)
                    radio.RadioState = RadioState.On;
        }

        /// <summary>
        /// Wyłącza Wifi
        /// </summary>
        public static void DisableWifi()
        {
            m_Log.Trace("DisableWifi()");

            Radios radios = Radios.GetRadios();

            foreach (BaseRadio radio in radios)
                if (radio.RadioType == RadioType.WiFi)
                    radio.RadioState = RadioState.Off;
        }

        public static void EnableOnlyWifi()
        {
            m_Log.Trace("EnableOnlyWifi()");

            Radios radios = Radios.GetRadios();

            foreach (BaseRadio radio in radios)
            {
                radio.RadioState = radio.RadioType == RadioType.WiFi ? RadioState.On : RadioState.Off;
            }
        }

        /// <summary>
        /// Łączy się z siecią bezprzewodową o nazwie <paramref name="ssid"/>.
        /// </summary>
        public static void ConnectToPrefferedWireless(string ssid)
        {
            m_Log.Trace("ConnectToPrefferedWireless(ssid = '{0}')",ssid);

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (!(ni is WirelessZeroConfigNetworkInterface))
                    continue;

                WirelessZeroConfigNetworkInterface wnet = ni as WirelessZeroConfigNetworkInterface;
                try
                {
                    for (int i = 0; i < wnet.PreferredAccessPoints.Count; i++)
                    {
                        // string.Equals compares ordinally, so the SSID must match in case as
                        // well.
                        if (wnet.PreferredAccessPoints[i].Name.Equals(ssid))
                        {
                            // No connection request is made when the associated access point
                            // equals the SSID.
                            if (wnet.AssociatedAccessPoint.Equals(ssid))
                                break;

                            wnet.ConnectToPreferredNetwork(ssid);
                            // Blocks the calling thread for five seconds after the request, before
                            // the next interface is tried.
                            System.Threading.Thread.Sleep(5000);
                            // Only the first matching preferred entry of an interface is handled.
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // A failing interface is skipped silently, and the next one is tried.
                    continue;
                }

            }
        }

        /// <summary>
        /// Zwraca listę znanych sieci bezprzewodowych.
        /// </summary>
        public static List<string> GetWirelessList()
        {
            m_Log.Trace("GetWirelessList()");

            List<string> strWirelessList = new List<string>();

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (!(ni is WirelessZeroConfigNetworkInterface))
                    continue;

                WirelessZeroConfigNetworkInterface wnet = ni as WirelessZeroConfigNetworkInterface;
                // Names from all wireless interfaces go into one list in interface order, so a
                // network known to two interfaces appears twice. Unlike
                // ConnectToPrefferedWireless, exceptions here are not caught.
                for (int i = 0; i < wnet.PreferredAccessPoints.Count; i++)
                    strWirelessList.Add(wnet.PreferredAccessPoints[i].Name);
            }

            return strWirelessList;
        }

    }

}
