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

            Assert.Contains("permission asked: android.permission.ACCESS_FINE_LOCATION: granted", device.Run("", "--location", "40.75,-74"));
            var specs = device.DeviceSpecs;
            Assert.Equal("YES", specs["PermissionsRequested"]);
            Assert.Equal(device.Kept("android_id"), specs["DeviceId"]);
            Assert.Equal("2", specs["DeviceType"]);
            Assert.Equal("10001", specs["InstallPostalCode"]);
            Assert.Equal(device.Kept("gcm_token"), specs["RegistrationToken"]);
            var storage = device.SharedStorage;
            foreach (var key in new[] { "PermissionsRequested", "DeviceId", "DeviceType", "InstallPostalCode" })
            {
                Assert.Equal(specs[key], (string)storage[key]);
            }
            Assert.Equal("40.75", (string)storage["UserLocationLatitude"]);
            Assert.Equal("-74", (string)storage["UserLocationLongitude"]);
            var row = device.WebApiData["Devices"].AsArray().Single();
            foreach (var key in new[] { "DeviceId", "DeviceType", "RegistrationToken", "InstallPostalCode" })
            {
                Assert.Equal(specs[key], (string)row[key]);
            }

            Assert.DoesNotContain("permission asked", device.Run(""));
        }

        [Fact]
        public void DeniedLocationIsUnknownAndTheDeviceIsStillRegistered()
        {
            var device = new AppDevice();

            Assert.Contains("permission asked: android.permission.ACCESS_FINE_LOCATION: denied", device.Run("", "--deny-location", "--location", "40.75,-74"));
            Assert.Equal("UNKNOWN", (string)device.SharedStorage["UserLocationLatitude"]);
            Assert.Equal("UNKNOWN", (string)device.SharedStorage["UserLocationLongitude"]);
            Assert.False(device.DeviceSpecs.ContainsKey("InstallPostalCode"));
            Assert.Equal(device.Kept("android_id"), (string)device.WebApiData["Devices"][0]["DeviceId"]);
        }

        [Fact]
        public void NewTokenRegistersTheDeviceAgain()
        {
            var device = new AppDevice();
            device.Run("");
            string firstToken = device.Kept("gcm_token");

            device.Run("newtoken\n");

            Assert.NotEqual(firstToken, device.Kept("gcm_token"));
            Assert.Equal(device.Kept("gcm_token"), (string)device.WebApiData["Devices"].AsArray().Single()["RegistrationToken"]);
        }
    }
}
