/*
 * Opens the messages list through the drawer and checks how messages show and what tapping,
 * deleting and pushing change. After each run it checks the screen text, the web API's Messages
 * array and the shared storage file.
 */
using System.Linq;
using Xunit;

namespace zalraLin.Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// Two commands, so the list appears at screen 2 and any added command k lands at screen 2
        /// + k; drawer item 4 is Messages, as in StartTests.
        /// </summary>
        const string OpenMessages = "tap textview_header_bars\ntap left_drawer 4\n";

        [Fact]
        public void MessagesShowsTheMessagesUnviewedOnesBold()
        {
            string screen = new AppDevice().Run(OpenMessages)[2];

            Assert.Contains("[0] LinearLayout\n        ImageView #imageViewLogo image=Open_Envelope_Icon\n        LinearLayout #linearLayoutMiddle width=450\n          TextView #textViewTitle \"Welcome\"\n", screen);
            // An unviewed message differs from a viewed one in two ways: its envelope image and
            // the bold marking on its title and text.
            Assert.Contains("[1] LinearLayout\n        ImageView #imageViewLogo image=Unopen_Envelope_Icon\n        LinearLayout #linearLayoutMiddle width=450\n"
                + "          TextView #textViewTitle \"Lunch deal\" bold\n          TextView #textViewMessage \"Try our Midtown lunch offer.\" bold\n"
                + "        TextView #textViewReceivedDateTime \"Dec/01\\n12:30\"\n        CheckBox #checkBoxMessageListItemOptions unchecked", screen);
            Assert.Contains("[2] LinearLayout", screen);
        }

        [Fact]
        public void TapMarksAMessageViewedAndAPromotionOpensItsDeal()
        {
            var device = new AppDevice();
            string[] screens = device.Run(OpenMessages + "tap recyclerViewMessages 2\ntap recyclerViewMessages 1\n");

            // Screen 3 follows tapping item 2, which now shows the open envelope, and the web API
            // records that message as Viewed.
            Assert.Contains("image=Open_Envelope_Icon\n        LinearLayout #linearLayoutMiddle width=450\n          TextView #textViewTitle \"New hours\"\n", screens[3]);
            Assert.True((bool)device.WebApiData["Messages"][2]["Viewed"]);
            // Item 1 is the Lunch deal message, and tapping it leads to a deals screen with
            // exactly one entry.
            Assert.Contains("DealsActivity", screens[4]);
            Assert.Contains("[0] TextView #textViewItem \"Midtown lunch\\n10% off lunch at Midtown.\"", screens[4]);
            Assert.DoesNotContain("[1]", screens[4]);
        }

        [Fact]
        public void DeleteRemovesTheCheckedMessages()
        {
            var device = new AppDevice();
            string[] screens = device.Run(OpenMessages + "tap buttonDelete\ntap recyclerViewMessages 0 checkBoxMessageListItemOptions\n"
                + "tap recyclerViewMessages 2 checkBoxMessageListItemOptions\ntap buttonDelete\nback\n");

            // The first buttonDelete comes before anything is checked, and item 2 is still listed
            // on screen 3.
            Assert.Contains("[2] LinearLayout", screens[3]);
            // After items 0 and 2 are deleted, the former item 1 moves to index 0, so only the
            // unopened envelope is left.
            Assert.Contains("[0] LinearLayout\n        ImageView #imageViewLogo image=Unopen_Envelope_Icon", screens[6]);
            Assert.DoesNotContain("[1] LinearLayout", screens[6]);
            // The flags are checked in the original order, with exactly three messages, and only
            // the checked two are marked Deleted.
            Assert.Equal(new[] { true, false, true }, device.WebApiData["Messages"].AsArray().Select(m => (bool)m["Deleted"]));
            Assert.StartsWith("back\nMainActivity", screens[7]);
        }

        [Fact]
        public void PushPostsANotificationThatOpensMessages()
        {
            var device = new AppDevice();
            string[] screens = device.Run("push Hello\nnotification\nback\n");

            Assert.Contains("notification: zalraLin Loyalty: Hello", screens[1]);
            Assert.StartsWith("notification\nMessagesActivity", screens[2]);
            // Opening from the notification leaves NotificationMessageId null or absent in the
            // prefs file.
            Assert.Null(device.SharedStorage["NotificationMessageId"]);
            Assert.StartsWith("back\nMainActivity", screens[3]);
        }
    }
}
