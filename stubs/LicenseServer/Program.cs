// Stand-in for the licence server: it listens on 127.0.0.1 and refuses every request.
using System;
using System.Net;

namespace LicenseServer
{
    /// <summary>
    /// LicenseServer.exe [port]: answers every request with 403 Forbidden (port 47810 by default,
    /// the game's default License_ServerUrl).
    /// </summary>
    internal static class Program
    {
        static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "47810") + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url + ": refused");
                context.Response.StatusCode = 403;
                context.Response.Close();
            }
        }
    }
}
