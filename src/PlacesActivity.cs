using Android.App;
using Android.Content.PM;
using Android.OS;

namespace zalraLin
{
    [Activity(Label = "Places", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PlacesActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PlacesLayout);
        }
    }
}
