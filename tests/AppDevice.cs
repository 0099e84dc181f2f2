using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace zalraLin.Tests
{
    // Runs the app's start (stubs/Device) on a data folder of its own and gives back what it printed
    public class AppDevice
    {
        public readonly string Data = Directory.CreateTempSubdirectory("zalraLin").FullName;

        public string Run(string commands, params string[] settings)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["WEBAPI_URL"] = "http://127.0.0.1:9/";
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(Data);
            foreach (var s in settings) start.ArgumentList.Add(s);
            using (var device = Process.Start(start))
            {
                device.StandardInput.Write(commands);
                device.StandardInput.Close();
                string output = device.StandardOutput.ReadToEnd();
                device.WaitForExit();
                Assert.DoesNotContain("crash:", output);
                return output;
            }
        }

        // The screen printed after the last command
        public static string Last(string output) => output.Substring(output.LastIndexOf("\n> ") + 1);
    }
}
