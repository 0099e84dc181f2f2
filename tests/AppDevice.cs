using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SQLite;
using zalraLin.SqLiteEntities;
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

        public string Kept(string name) => File.ReadAllText(Path.Combine(Data, name));

        public JsonNode WebApiData => JsonNode.Parse(Kept("webapi.json"));

        public JsonNode SharedStorage => JsonNode.Parse(Kept("zalraLinSharedStorage.prefs.json"));

        public Dictionary<string, string> DeviceSpecs
        {
            get
            {
                using (var db = new SQLiteConnection(Path.Combine(Data, "home", "Documents", "zalraLinSharedStorage")))
                {
                    return db.Table<DeviceSpec>().ToDictionary(s => s.KeyName, s => s.KeyValue);
                }
            }
        }
    }
}
