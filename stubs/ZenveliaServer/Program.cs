// Stand-in for the Zenvelia server, run with Mono:
//   mono ZenveliaServer.exe http://127.0.0.1:8080/ USER PASSWORD FOLDER [Name=value ...]
// where each Name=value sets a field of ServerOptions, e.g. Major=11 or EnforcePassword=true.
using System;
using System.Threading;

namespace ZenveliaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ZenveliaServer.exe URL USER PASSWORD FOLDER [Name=value ...]");
                Environment.Exit(2);
            }

            var options = new ServerOptions { Prefix = args[0], User = args[1], Password = args[2], Root = args[3] };
            for (int i = 4; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new[] { '=' }, 2);
                var field = typeof(ServerOptions).GetField(pair[0]);
                field.SetValue(options, Convert.ChangeType(pair[1], field.FieldType));
            }

            var server = new Server(options);
            server.Start();
            Console.WriteLine("Zenvelia stand-in server on " + options.Prefix + " for " + options.User + ", files in " + options.Root);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
