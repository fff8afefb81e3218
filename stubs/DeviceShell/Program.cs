// Stand-in for the device's shell ("am start -e KEY VALUE", then the tester's input): one command a line from stdin.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using NetRenvedexReaderDevice;

static class Program
{
    static int Main(string[] args)
    {
        var extras = new Dictionary<string, string>();
        string app = "GallaBex";
        // Only -e KEY VALUE pairs and --app are accepted; any other argument, including other am
        // start options such as -a or --ei, prints the usage line and exits with code 2.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "-e" && i + 2 < args.Length) { extras[args[i + 1]] = args[i + 2]; i += 2; }
            else if (args[i] == "--app" && i + 1 < args.Length) app = args[++i];
            else { Console.Error.WriteLine("usage: DeviceShell [--app ASSEMBLY|FILE.dll] [-e KEY VALUE]..."); return 2; }
        }
        // The card reader in the tablet's jack.
        DeviceHost.ExtraCommands["plug"] = rest => { CardReaderDevice.Plug(); return null; };
        DeviceHost.ExtraCommands["unplug"] = rest => { CardReaderDevice.Unplug(); return null; };
        DeviceHost.ExtraCommands["swipe"] = rest =>
        {
            var a = rest.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            bool swiped = a.Length == 1 && a[0] == "bad" ? CardReaderDevice.SwipeBad()
                : a.Length == 3 ? CardReaderDevice.Swipe(a[0], a[1], a[2]) : throw new ArgumentException("usage: swipe PAN YYMM NAME | swipe bad");
            return swiped ? null : "! no reader is waiting for a swipe";
        };
        DeviceHost host;
        try { host = DeviceHost.Start(app.EndsWith(".dll") ? Assembly.LoadFrom(app) : Assembly.Load(app), extras); }
        catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); return 1; }
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
            var output = host.Run(line);
            if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
        }
        host.Stop();
        return 0;
    }
}
