using System;
using System.IO;
using UnityEngine;

namespace Host
{
    // dotnet run --project examples/Host -- [SCENE] [SCRIPT]: loads SCENE (default HomeScene), plays the input script, prints the trace.
    public static class Program
    {
        public static int Main(string[] args)
        {
            EngineHost.EchoTrace = true;
            Registry.RegisterAll();
            EngineHost.LoadSceneNow(args.Length > 0 ? args[0] : "HomeScene");
            int rc = 0;
            try
            {
                Script.Run(args.Length > 1 ? File.ReadAllLines(args[1]) : new string[0]);
            }
            catch (Exception e)
            {
                Console.WriteLine("script error: " + e.Message);
                rc = 1;
            }
            foreach (var l in Dump.Lines()) Console.WriteLine(l);
            return rc;
        }
    }
}
