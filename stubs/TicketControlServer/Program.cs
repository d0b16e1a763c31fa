// Stand-in for the ticket service: a console program that answers the client's SOAP calls on
// loopback. Usage: TicketControlServer.exe [port] (default 8088, the port of src/Config.txt).
using System;
using System.Threading;

namespace TicketControlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            new TicketService().Start(port);
            Console.WriteLine("TicketControlServer: http://127.0.0.1:{0}/", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
