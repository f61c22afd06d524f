using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: `dotnet run --project host` runs the game, `-- example` the framework example.
    /// Commands are read one a line from standard input; the end of input quits.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Directory.GetCurrentDirectory(), ".data");
            var session = new Session(dataPath, args.Contains("example"));
            session.Frames(1);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                session.Execute(line);
            }
            if (!EngineHost.QuitRequested) Application.Quit();
        }
    }
}
