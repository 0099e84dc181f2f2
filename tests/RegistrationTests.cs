/*
 * Checks what a first run stores and registers, both with the location granted and denied, and
 * that a new token updates the registration. Each check compares the SQLite device specs, the
 * shared storage file and the web API's Devices rows.
 */
using System.Linq;
using Xunit;

namespace zalraLin.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void FirstRunStoresTheDeviceAndRegistersIt()
        {
            var device = new AppDevice();

            // An empty command string means only the start screen, index 0, is read.
            Assert.Contains("permission asked: android.permission.ACCESS_FINE_LOCATION: granted", device.Run("", "--location", "40.75,-74")[0]);
            var specs = device.DeviceSpecs;
            // DeviceId and RegistrationToken must match the android_id and gcm_token files the app
            // kept in its data folder.
            Assert.Equal(new[] { "YES", device.Kept("android_id"), "2", "10001", device.Kept("gcm_token") },
                new[] { "PermissionsRequested", "DeviceId", "DeviceType", "InstallPostalCode", "RegistrationToken" }.Select(k => specs[k]));
            var storage = device.SharedStorage;
            // Single requires exactly one registered device after the first run.
            var row = device.WebApiData["Devices"].AsArray().Single();
            Assert.All(new[] { "PermissionsRequested", "DeviceId", "DeviceType", "InstallPostalCode" }, k => Assert.Equal(specs[k], (string)storage[k]));
            Assert.All(new[] { "DeviceId", "DeviceType", "RegistrationToken", "InstallPostalCode" }, k => Assert.Equal(specs[k], (string)row[k]));
            Assert.Equal(new[] { "40.75", "-74" }, new[] { (string)storage["UserLocationLatitude"], (string)storage["UserLocationLongitude"] });

            // A second run on the same folder asks no permission, since PermissionsRequested is
            // already stored.
            Assert.DoesNotContain("permission asked", device.Run("")[0]);
        }

        [Fact]
        public void DeniedLocationIsUnknownAndTheDeviceIsStillRegistered()
        {
            var device = new AppDevice();

            Assert.Contains("ACCESS_FINE_LOCATION: denied", device.Run("", "--deny-location", "--location", "40.75,-74")[0]);
            Assert.Equal(new[] { "UNKNOWN", "UNKNOWN" }, new[] { (string)device.SharedStorage["UserLocationLatitude"], (string)device.SharedStorage["UserLocationLongitude"] });
            // With the location denied no InstallPostalCode spec is stored, yet a Devices row is
            // still sent.
            Assert.False(device.DeviceSpecs.ContainsKey("InstallPostalCode"));
            Assert.Equal(device.Kept("android_id"), (string)device.WebApiData["Devices"][0]["DeviceId"]);
        }

        [Fact]
        public void NewTokenRegistersTheDeviceAgain()
        {
            var device = new AppDevice();
            device.Run("");
            string firstToken = device.Kept("gcm_token");

            // Run on the same folder, so the newtoken command acts on the device the first run
            // registered.
            device.Run("newtoken\n");

            Assert.NotEqual(firstToken, device.Kept("gcm_token"));
            // The Devices array still holds a single row, now carrying the new token.
            Assert.Equal(device.Kept("gcm_token"), (string)device.WebApiData["Devices"].AsArray().Single()["RegistrationToken"]);
        }
    }
}
