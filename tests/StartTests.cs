/*
 * Starts the app and checks the main screen, the offline start, and that every drawer item and
 * main-screen tile opens its screen and back returns to the main screen.
 */
using Xunit;

namespace zalraLin.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Text between a tile's icon and its label in the printed tree, so icon plus Glyph plus
        /// label must appear as one unbroken run.
        /// </summary>
        const string Glyph = "\" font=fontawesome-webfont.ttf\n            TextView \"";

        [Fact]
        public void StartShowsTheMainScreen()
        {
            string screen = new AppDevice().Run("")[0];

            Assert.StartsWith("MainActivity", screen);
            Assert.Contains("#textview_header_bars \"\\uf0c9\" font=fontawesome-webfont.ttf\n        TextView #textview_header_settings \"\\uf013\" font=", screen);
            foreach (var tile in new[] { "\\uf02c" + Glyph + "Deals", "\\uf06b" + Glyph + "Rewards", "\\uf041" + Glyph + "Places", "\\uf075" + Glyph + "Feedback" })
            {
                Assert.Contains(tile, screen);
            }
            Assert.Contains("\"Hello!\"", screen);
            // The text must keep its padding of spaces on both sides.
            Assert.Contains("\"                   Double points on every visit this weekend!                   \"", screen);
            Assert.Contains("#imageview_business_logo image=WhiteLogoIcon", screen);
            // The drawer is not part of the screen until it is opened.
            Assert.DoesNotContain("#left_drawer", screen);
        }

        [Fact]
        public void OfflineStartShowsTheNoInternetScreen()
        {
            // Screen 0 is the offline start, screen 1 follows online and screen 2 follows back.
            string[] screens = new AppDevice().Run("online\nback\n", "--offline");

            Assert.Contains("NoInternetActivity \"No Internet\"\n  LinearLayout\n    TextView #textViewNoInternet \"There is no internet connection.", screens[0]);
            // Back once the network has returned: the main screen, though it was created offline
            Assert.StartsWith("back\nMainActivity", screens[2]);
            Assert.Contains("#textview_header_bars \"\\uf0c9\"", screens[2]);
        }

        [Fact]
        public void DrawerTilesAndSettingsIconOpenTheirScreens()
        {
            string[] names = { "Deals", "Rewards", "Places", "Feedback", "Messages", "Settings" };
            string commands = "";
            for (int i = 0; i < names.Length; i++)
            {
                // Three commands per drawer item, so the six items fill commands 1 to 18.
                commands += $"tap textview_header_bars\ntap left_drawer {i}\nback\n";
            }
            var screens = new AppDevice().Run(commands + "tap relativelayout_deals_image\nback\ntap relativelayout_rewards\nback\ntap relativelayout_places\nback\n"
                + "tap relativelayout_feedback\nback\ntap textview_header_settings\n");

            // Screen 1 is the first opened drawer, whose sixth entry is Settings.
            Assert.Contains("[5] LinearLayout\n        TextView #textViewDrawerIcon \"\\uf013\" font=fontawesome-webfont.ttf\n        TextView #textViewDrawerLabel \"Settings\"", screens[1]);
            for (int i = 0; i < names.Length; i++)
            {
                // Item i's screen is 3i+2 and the following back is 3i+3; for i = 2 that is
                // screens 8 and 9.
                Assert.StartsWith($"tap left_drawer {i}\n{names[i]}Activity \"{names[i]}\"", screens[3 * i + 2]);
                Assert.StartsWith("back\nMainActivity", screens[3 * i + 3]);
                Assert.DoesNotContain("#left_drawer", screens[3 * i + 3]);
            }
            for (int i = 0; i < 5; i++)
            {
                // Commands 19 to 27 alternate a tap and back, so taps land at 19, 21, 23, 25 and
                // 27; the fifth tap is the settings icon, so i = 4 maps to names[5], Settings.
                Assert.Contains($"\n{names[i == 4 ? 5 : i]}Activity", screens[19 + 2 * i]);
            }
        }
    }
}
