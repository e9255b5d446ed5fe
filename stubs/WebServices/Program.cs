// Replaces the maker's web services for runs on this machine: starts the local server on 127.0.0.1.
// Usage: WebServices.exe <port>   (then set DORNEVEX_SERVICES_URL=http://127.0.0.1:<port> for the add-ins)
using System;
using System.Threading;

namespace WebServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                server.Start();
                Console.WriteLine($"Web services listening on {server.BaseUrl}/ (set DORNEVEX_SERVICES_URL={server.BaseUrl})");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
