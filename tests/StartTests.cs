using Xunit;

namespace zalraLin.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainScreen()
        {
            string screen = new AppDevice().Run("");

            Assert.StartsWith("MainActivity", screen);
            Assert.Contains("#textview_header_bars \"\\uf0c9\" font=fontawesome-webfont.ttf", screen);
            Assert.Contains("#textview_header_settings \"\\uf013\" font=fontawesome-webfont.ttf", screen);
            foreach (var tile in new[] { "\\uf02c\" font=fontawesome-webfont.ttf\n            TextView \"Deals", "\\uf06b\" font=fontawesome-webfont.ttf\n            TextView \"Rewards",
                "\\uf041\" font=fontawesome-webfont.ttf\n            TextView \"Places", "\\uf075\" font=fontawesome-webfont.ttf\n            TextView \"Feedback" })
            {
                Assert.Contains(tile, screen);
            }
            Assert.Contains("#textview_mainscreen_wallet_hello_text \"Hello!\"", screen);
            Assert.Contains("#textview_mainscreen_announcement_text \"                   Double points on every visit this weekend!                   \"", screen);
            Assert.Contains("#imageview_business_logo image=WhiteLogoIcon", screen);
            Assert.DoesNotContain("#left_drawer", screen);
        }

        [Fact]
        public void OfflineStartShowsTheNoInternetScreen()
        {
            string screen = new AppDevice().Run("", "--offline");

            Assert.StartsWith("NoInternetActivity", screen);
            Assert.Contains("There is no internet connection", screen);
        }

        [Fact]
        public void DrawerTilesAndSettingsIconOpenTheirScreens()
        {
            var device = new AppDevice();
            string[] rows = { "Deals", "Rewards", "Places", "Feedback", "Messages", "Settings" };
            string commands = "tap textview_header_bars\n";
            for (int i = 0; i < rows.Length; i++)
            {
                commands += $"tap textview_header_bars\ntap left_drawer {i}\nback\n";
            }
            commands += "tap relativelayout_deals_image\nback\ntap relativelayout_rewards\nback\ntap relativelayout_places\nback\n"
                + "tap relativelayout_feedback\nback\ntap textview_header_settings\n";
            var screens = device.Run(commands).Split("\n> ");

            Assert.Contains("[5] LinearLayout\n        TextView #textViewDrawerIcon \"\\uf013\" font=fontawesome-webfont.ttf\n        TextView #textViewDrawerLabel \"Settings\"", screens[1]);
            for (int i = 0; i < rows.Length; i++)
            {
                Assert.StartsWith($"tap left_drawer {i}\n{rows[i]}Activity \"{rows[i]}\"", screens[3 * i + 3]);
                Assert.StartsWith("back\nMainActivity", screens[3 * i + 4]);
                Assert.DoesNotContain("#left_drawer", screens[3 * i + 4]);
            }
            foreach (var (screen, name) in new[] { (20, "Deals"), (22, "Rewards"), (24, "Places"), (26, "Feedback"), (28, "Settings") })
            {
                Assert.Contains($"\n{name}Activity \"{name}\"", screens[screen]);
            }
        }
    }
}
