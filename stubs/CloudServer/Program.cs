// Stand-in of the file server: runs FileServer until killed.
// Usage: CloudServer.exe PORT [USER PASSWORD]
using System;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string user = args.Length > 2 ? args[1] : "user@example.com";
            string password = args.Length > 2 ? args[2] : "password";
            new FileServer(port, user, password).Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/api2/ (account " + user + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
