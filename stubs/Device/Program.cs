// The stand-in device's program, the app's start: boots the device (stubs/Android, StandIn.Device) with the app,
// prints the screen, then runs each command from standard input and prints the screen once the app's work has settled.
using System;
using System.IO;
using System.Linq;
using StandIn;

var data = Path.GetFullPath(args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? "device-data");
Directory.CreateDirectory(data);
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
