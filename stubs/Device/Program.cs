// The stand-in device's program, the app's start: boots the device (stubs/Android, StandIn.Device) with the app,
// (and, without WEBAPI_URL, the web API stand-in on a free 127.0.0.1 port, its data in DIR/webapi.json),
// prints the screen, then runs each command from standard input and prints the screen once the app's work has settled.
using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Hosting;
using StandIn;

var data = Path.GetFullPath(args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? "device-data");
Directory.CreateDirectory(data);
if (Environment.GetEnvironmentVariable("WEBAPI_URL") == null)
{
    var webApi = WebApiStandIn.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(data, "webapi.json") });
    webApi.Start();
    Environment.SetEnvironmentVariable("WEBAPI_URL", webApi.Urls.First() + "/");
}
Device.Boot(typeof(zalraLin.MainActivity).Assembly, data, args);
Device.Settle();
Console.Write(Device.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Device.Command(line);
    Device.Settle();
    Console.Write(Device.Screen());
}
