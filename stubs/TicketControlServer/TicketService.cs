// Stand-in for the ticket service: answers the five SOAP 1.1 calls of the client's proxy
// (document/literal, namespace http://tempuri.org/) over HttpListener, bound to loopback only,
// from the gates, tickets and colours in Data.txt beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace TicketControlServer
{
    public class TicketService
    {
        private const string Ns = "http://tempuri.org/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const int EntryMinutes = 60;

        private class Gate
        {
            public long Id, LocalizationId;
            public string Name;
            public bool Active;
        }

        private class Ticket
        {
            public long LocalizationId;
            public string Event;
            public DateTime Start, End;
            public int Count;
            public bool Paid, Used;
        }

        private readonly List<Gate> m_Gates = new List<Gate>();
        private readonly Dictionary<string, Ticket> m_Tickets = new Dictionary<string, Ticket>();
        private readonly Dictionary<string, int> m_Colors = new Dictionary<string, int>();
        private readonly string[] m_Statuses =
        {
            "ErrorTransaction", "ErrorCinema", "ErrorUsedTicket", "ErrorEventNotStarted", "ErrorEventEnded", "ErrorGate", "Correct",
        };

        public TicketService()
        {
            var started = DateTime.Now;
            foreach (var line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data.txt")))
            {
                var f = line.Split(';');
                if (f[0] == "gate")
                    m_Gates.Add(new Gate { Id = long.Parse(f[1]), LocalizationId = long.Parse(f[2]), Name = f[3], Active = bool.Parse(f[4]) });
                else if (f[0] == "ticket")
                    m_Tickets[f[1]] = new Ticket
                    {
                        LocalizationId = long.Parse(f[2]), Event = f[3], Start = started.AddMinutes(int.Parse(f[4])),
                        End = started.AddMinutes(int.Parse(f[5])), Count = int.Parse(f[6]), Paid = bool.Parse(f[7]),
                    };
                else if (f[0] == "color")
                    m_Colors[f[1]] = Convert.ToInt32(f[2], 16);
            }
        }

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/ and answers requests on a background thread.
        /// </summary>
        public void Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                    Answer(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = new XmlDocument();
                request.Load(context.Request.InputStream);
                var call = (XmlElement)request.GetElementsByTagName("Body", SoapNs)[0].FirstChild;
                var body = new MemoryStream();
                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), NewLineHandling = NewLineHandling.Entitize };
                using (var w = XmlWriter.Create(body, settings))
                {
                    w.WriteStartElement("soap", "Envelope", SoapNs);
                    w.WriteStartElement("Body", SoapNs);
                    w.WriteStartElement(call.LocalName + "Response", Ns);
                    w.WriteStartElement(call.LocalName + "Result", Ns);
                    WriteResult(w, call);
                    w.WriteEndDocument();
                }
                response.ContentType = "text/xml; charset=utf-8";
                response.OutputStream.Write(body.ToArray(), 0, (int)body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                // An error gives an empty 500 reply here, where an ASMX service answers with a
                // SOAP fault.
                response.StatusCode = 500;
            }
            response.Close();
        }

        private static string Arg(XmlElement call, string name)
        {
            return call[name, Ns].InnerText;
        }

        private void WriteResult(XmlWriter w, XmlElement call)
        {
            switch (call.LocalName)
            {
                case "GetGateInfo":
                    var id = long.Parse(Arg(call, "gateId"));
                    WriteGate(w, m_Gates.Find(g => g.Id == id) ?? new Gate { Id = -1, LocalizationId = -1 });
                    break;
                case "GetGateList":
                    foreach (var gate in m_Gates)
                    {
                        w.WriteStartElement("Gate", Ns);
                        WriteGate(w, gate);
                        w.WriteEndElement();
                    }
                    break;
                case "GetColor":
                    w.WriteValue(m_Colors[Arg(call, "status")]);
                    break;
                case "GetSoundFile":
                    var wav = Tone(300 + 100 * Array.IndexOf(m_Statuses, Arg(call, "status")));
                    w.WriteBase64(wav, 0, wav.Length);
                    break;
                case "CheckInput":
                    CheckInput(w, Arg(call, "input").Trim(), long.Parse(Arg(call, "gateId")));
                    break;
                default:
                    throw new NotSupportedException(call.LocalName);
            }
        }

        private static void WriteGate(XmlWriter w, Gate gate)
        {
            w.WriteElementString("Id", Ns, gate.Id.ToString());
            w.WriteElementString("LocalizationId", Ns, gate.LocalizationId.ToString());
            if (gate.Name != null)
                w.WriteElementString("Name", Ns, gate.Name);
            w.WriteElementString("Active", Ns, gate.Active ? "true" : "false");
        }

        private void CheckInput(XmlWriter w, string input, long gateId)
        {
            Ticket ticket;
            m_Tickets.TryGetValue(input, out ticket);
            var gate = m_Gates.Find(g => g.Id == gateId);
            string status, verdict;
            if (ticket == null || !ticket.Paid)
            {
                status = "ErrorTransaction";
                verdict = "Bilet nieznany lub nieopłacony";
            }
            else if (gate == null || !gate.Active)
            {
                status = "ErrorGate";
                verdict = "Nieznana lub nieaktywna bramka";
            }
            else if (ticket.LocalizationId != gate.LocalizationId)
            {
                status = "ErrorCinema";
                verdict = "Bilet na inne miejsce";
            }
            else if (DateTime.Now < ticket.Start.AddMinutes(-EntryMinutes))
            {
                status = "ErrorEventNotStarted";
                verdict = "Wejście jeszcze nieotwarte";
            }
            else if (DateTime.Now > ticket.End)
            {
                status = "ErrorEventEnded";
                verdict = "Wydarzenie zakończone";
            }
            else if (ticket.Used)
            {
                status = "ErrorUsedTicket";
                verdict = "Bilet już wykorzystany";
            }
            else
            {
                status = "Correct";
                verdict = "Bilet poprawny";
                ticket.Used = true;
            }
            var message = ticket == null
                ? string.Format("{0}\r\nKod: {1}", verdict, input)
                : string.Format("{0}\r\nWydarzenie: {1} ({2:HH:mm})\r\nLiczba biletów: {3}", verdict, ticket.Event, ticket.Start, ticket.Count);
            w.WriteElementString("Message", Ns, message);
            w.WriteElementString("Status", Ns, status);
            w.WriteElementString("TicketCount", Ns, status == "Correct" ? ticket.Count.ToString() : "0");
        }

        /// <summary>
        /// A quarter of a second of a sine tone as a WAV file: 8 kHz, 16-bit, mono.
        /// </summary>
        private static byte[] Tone(int frequency)
        {
            const int rate = 8000, samples = rate / 4;
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + samples * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(samples * 2);
            for (var i = 0; i < samples; i++)
                w.Write((short)(8000 * Math.Sin(2 * Math.PI * frequency * i / rate)));
            return stream.ToArray();
        }
    }
}
