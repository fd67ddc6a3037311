// Stand-in for the game's PHP server: the console start (--port N, --shaft-ratio F).
using System;
using System.Globalization;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var server = new Server();
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--shaft-ratio") server.ShaftRatio = float.Parse(args[++i], CultureInfo.InvariantCulture);
            }
            server.Start(port);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/ (ends when stdin closes)");
            while (Console.In.ReadLine() != null) { }
            server.Stop();
        }
    }
}
