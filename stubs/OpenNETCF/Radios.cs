// Stand-in for the device's radios (OpenNETCF.WindowsMobile): holds each radio's state in memory,
// all on at start, and writes every switch as one line to standard error.
using System;
using System.Collections;
using System.Collections.Generic;

namespace OpenNETCF.WindowsMobile
{
    public enum RadioType
    {
        Phone,
        WiFi,
        Bluetooth,
    }

    public enum RadioState
    {
        Off,
        On,
    }

    public class BaseRadio
    {
        private RadioState m_RadioState = RadioState.On;

        internal BaseRadio(RadioType radioType)
        {
            RadioType = radioType;
        }

        public RadioType RadioType { get; private set; }

        public RadioState RadioState
        {
            get { return m_RadioState; }
            // Only stores the value and logs it; the OpenNETCF radio class switches the device's
            // radio itself.
            set
            {
                m_RadioState = value;
                Console.Error.WriteLine("radio {0}: {1}", RadioType, value);
            }
        }
    }

    public class Radios : IEnumerable<BaseRadio>
    {
        private static readonly List<BaseRadio> m_Radios = new List<BaseRadio>
        {
            new BaseRadio(RadioType.Phone), new BaseRadio(RadioType.WiFi), new BaseRadio(RadioType.Bluetooth),
        };

        public static Radios GetRadios()
        {
            return new Radios();
        }

        public IEnumerator<BaseRadio> GetEnumerator()
        {
            return m_Radios.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
