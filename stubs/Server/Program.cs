// Stand-in for the game server and the web sign-in API (no game rules): starts both from data.json.
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Program
    {
        /// <summary>Server [gamePort=5055] [webPort=8080] [data.json next to the exe]; runs until it is stopped.</summary>
        public static void Main(string[] args)
        {
            int gamePort = args.Length > 0 ? int.Parse(args[0]) : 5055;
            int webPort = args.Length > 1 ? int.Parse(args[1]) : 8080;
            string dataPath = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "data.json");
            var data = JObject.Parse(File.ReadAllText(dataPath));

            using var game = new GameServer(data, gamePort);
            game.Start();
            using var web = new WebApi(data, webPort, "127.0.0.1", game.Port);
            web.Start();
            Console.WriteLine("game server on 127.0.0.1:" + game.Port);
            Console.WriteLine("web API on http://127.0.0.1:" + web.Port + "/api/");
            Console.WriteLine("data from " + dataPath + "; Ctrl+C stops it");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
