// Stand-in for the device's wireless settings (OpenNETCF.Net.NetworkInformation): one Wireless
// Zero Config interface whose preferred networks are read from PreferredNetworks.txt beside the
// program (one name a line; no file: none). Each network joined is written to standard error.
using System;
using System.Collections.Generic;
using System.IO;

namespace OpenNETCF.Net.NetworkInformation
{
    public class NetworkInterface
    {
        private static readonly NetworkInterface[] m_Interfaces = { new WirelessZeroConfigNetworkInterface() };

        public static NetworkInterface[] GetAllNetworkInterfaces()
        {
            return m_Interfaces;
        }
    }

    public class AccessPoint
    {
        public string Name { get; internal set; }
    }

    public class WirelessZeroConfigNetworkInterface : NetworkInterface
    {
        private readonly List<AccessPoint> m_PreferredAccessPoints = new List<AccessPoint>();

        internal WirelessZeroConfigNetworkInterface()
        {
            AssociatedAccessPoint = string.Empty;
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PreferredNetworks.txt");
            if (!File.Exists(file))
                return;
            foreach (var line in File.ReadAllLines(file))
                if (line.Trim().Length > 0)
                    m_PreferredAccessPoints.Add(new AccessPoint { Name = line.Trim() });
        }

        public List<AccessPoint> PreferredAccessPoints
        {
            get { return m_PreferredAccessPoints; }
        }

        public string AssociatedAccessPoint { get; private set; }

        public void ConnectToPreferredNetwork(string name)
        {
            AssociatedAccessPoint = name;
            Console.Error.WriteLine("wireless network joined: {0}", name);
        }
    }
}
