/*
 * Drives the feedback and settings screens through typed commands, then checks the screens, the
 * rows the web API received and the stored device specs.
 */
using System.Linq;
using Xunit;

namespace zalraLin.Tests
{
    public class FeedbackAndSettingsTests
    {
        [Fact]
        public void FeedbackSendsEachMessageAndReturnsToTheMainScreen()
        {
            var device = new AppDevice();
            const string Send = "tap relativelayout_feedback\ntype editTextEmailAddress ann@example.com\ntype editTextMessage {0}\ntap buttonSend\n";
            // Each Send round is four commands, so index 8 is the screen right after the second
            // buttonSend.
            string screen = device.Run(string.Format(Send, "Great coffee") + string.Format(Send, "Slow service"))[8];

            Assert.StartsWith("tap buttonSend\nMainActivity", screen);
            Assert.Contains("toast: Thank you for your feedback!", screen);
            var emails = device.WebApiData["Emails"].AsArray();
            // Both messages are present in sending order, so each send adds its own row.
            Assert.Equal(new[] { "Great coffee", "Slow service" }, emails.Select(e => (string)e["Body"]));
            // Every email carries the same device id, read from the android_id file in the data
            // folder, joined to the typed address with one space.
            Assert.All(emails, e => Assert.Equal(device.Kept("android_id") + " ann@example.com", (string)e["DeviceId"] + " " + (string)e["FromAddress"]));
        }

        [Fact]
        public void SettingsAreSentKeptAndShownAgain()
        {
            var device = new AppDevice();
            string[] screens = device.Run("tap textview_header_settings\ntype editTextFirstName Ann\ntype editTextLastName Lee\ntype editTextEmail ann@example.com\n"
                + "tap buttonSave\nback\ntap textview_header_settings\ntype editTextLastName Smith\ntap buttonSave\n");

            // Commands run 1 to 9, so screen 5 follows the first save and screen 7 follows
            // reopening settings after back.
            Assert.Contains("toast: Your settings are saved.", screens[5]);
            Assert.Contains("#editTextFirstName \"Ann\"\n    EditText #editTextLastName \"Lee\"\n    EditText #editTextEmail \"ann@example.com\"", screens[7]);
            // The second save changes LastName in the first Devices row rather than only in a
            // later one, and the local spec holds the same value.
            var row = device.WebApiData["Devices"][0];
            Assert.Equal(new[] { "Ann", "Smith", "ann@example.com" }, new[] { (string)row["FirstName"], (string)row["LastName"], (string)row["EmailAddress"] });
            Assert.Equal("Smith", device.DeviceSpecs["LastName"]);
        }
    }
}
