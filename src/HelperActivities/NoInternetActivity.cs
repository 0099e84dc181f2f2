/*
 * Shows the NoInternetLayout screen in portrait and nothing more; it holds no logic or handlers of
 * its own.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace zalraLin.HelperActivities
{
    [Activity(Label = "No Internet", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoInternetActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NoInternetLayout);
        }
    }
}
