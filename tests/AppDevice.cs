/*
 * Runs the app as a separate dotnet process over standard input and output, on a fresh temporary
 * folder per instance that keeps its state across Run calls. The properties then read back what
 * the app wrote there: plain files, JSON documents and the SQLite device-spec table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SQLite;
using Xunit;
using zalraLin.SqLiteEntities;

namespace zalraLin.Tests
{
    // Runs the app's start (stubs/Device) on a data folder of its own, with its own web API stand-in
    public class AppDevice
    {
        public readonly string Data = Directory.CreateTempSubdirectory("zalraLin").FullName;

        // The screens printed: at the start, then after each command
        public string[] Run(string commands, params string[] settings)
        {
            var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Device.dll"), "--data", Data }.Concat(settings))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // ProcessStartInfo.Environment starts as a copy of this process's variables, and
            // WebClientTests sets WEBAPI_URL in this process, so it is removed to keep that value
            // from reaching the child.
            start.Environment.Remove("WEBAPI_URL");
            using (var device = Process.Start(start))
            {
                device.StandardInput.Write(commands);
                // Closing stdin gives the app end of input after the last command, and reading all
                // output before WaitForExit keeps a full pipe from blocking the child.
                device.StandardInput.Close();
                string output = device.StandardOutput.ReadToEnd();
                device.WaitForExit();
                Assert.DoesNotContain("crash:", output);
                // Element 0 is the start screen and element k is the screen after the k-th
                // command, beginning with that command's echoed line.
                return output.Split("\n> ");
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
                    // ToDictionary throws if two rows share a KeyName.
                    return db.Table<DeviceSpec>().ToDictionary(s => s.KeyName, s => s.KeyValue);
                }
            }
        }
    }
}
