/*
 * Checks the places list and the deals screens through the app process, and the distance helper
 * directly in this process.
 */
using Xunit;
using zalraLin.AppCode;

namespace zalraLin.Tests
{
    public class PlacesTests
    {
        [Fact]
        public void PlacesShowsTheLocationsWithMilesWhenTheUserIsKnown()
        {
            // The settings put the user at 40.75,-74, so mileage shows for each place with a known
            // distance.
            string screen = new AppDevice().Run("tap relativelayout_places\n", "--location", "40.75,-74")[1];

            Assert.Contains("[0] LinearLayout\n        ImageView #imageViewLogo image=logo.png\n        LinearLayout #linearLayoutMiddle width=470\n"
                + "          TextView #textViewTitle \"Midtown\"\n          TextView #textViewAddress1 \"350 5th Ave\"\n          TextView #textViewAddress2 \"New York, NY 10118\"\n"
                + "        TextView #textViewMileage \"0.8\"\n        TextView #textViewUoM \"mi\"", screen);
            Assert.Contains("\"Hoboken\"\n          TextView #textViewAddress1 \"Suite 2, Washington St\"", screen);
            Assert.Contains("[2] LinearLayout\n        ImageView #imageViewLogo image=Cross_Icon", screen);

            // A fresh device with the location denied still lists the places, but no mileage value
            // is shown.
            screen = new AppDevice().Run("tap relativelayout_places\n", "--deny-location", "--location", "40.75,-74")[1];
            Assert.Contains("TextView #textViewAddress2 \"Chicago, IL 60606\"", screen);
            Assert.DoesNotContain("#textViewMileage \"", screen);
        }

        [Fact]
        public void DistanceIsInMilesOrUnknown()
        {
            // Assert.Equal on doubles is exact, so the result must come out as 711.2 itself; the
            // user's position is passed as strings and the place's as doubles.
            Assert.Equal(711.2, StaticUtilities.DistanceInMiles("40.75", "-74", 41.8789, -87.6359));
            // The text UNKNOWN, stored when location is denied, and null both give 99999999
            // instead of a distance.
            Assert.Equal(99999999, StaticUtilities.DistanceInMiles("UNKNOWN", "UNKNOWN", 41.8789, -87.6359));
            Assert.Equal(99999999, StaticUtilities.DistanceInMiles(null, null, 41.8789, -87.6359));
        }

        [Fact]
        public void TapOnAPlaceShowsItsDealsAndTheCompanyWideOnes()
        {
            // Place 0 is Midtown, as the first test shows.
            string screen = new AppDevice().Run("tap relativelayout_places\ntap recyclerViewPlaces 0\n")[2];

            // The list holds exactly three deals, with Midtown lunch at index 2 and no index 3.
            Assert.Contains("TextView #textViewDealsTitle \"Deals at Midtown\"\n    ListView #listViewDeals\n      [0] TextView #textViewItem \"Free coffee\\n", screen);
            Assert.Contains("[1] TextView #textViewItem \"Birthday treat\\n", screen);
            Assert.Contains("[2] TextView #textViewItem \"Midtown lunch\\n10% off lunch at Midtown.\"", screen);
            Assert.DoesNotContain("[3]", screen);
        }

        [Fact]
        public void DealsFromTheMainScreenShowsAllDeals()
        {
            string screen = new AppDevice().Run("tap relativelayout_deals_image\n")[1];

            Assert.Contains("TextView #textViewDealsTitle \"All deals\"", screen);
            // The main-screen deals tile shows at least four deals, including one for the Loop.
            Assert.Contains("[3] TextView #textViewItem \"Loop happy hour\\nHalf-price drinks 4-6pm at the Loop.\"", screen);
        }
    }
}
