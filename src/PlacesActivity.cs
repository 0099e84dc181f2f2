/*
 * Lists the company's places with their distance from the user's last stored position. Places are
 * fetched and measured on a pool thread, then kept in _places and bound to a RecyclerView on the
 * UI thread. A tap stores that place's id and name in shared preferences and opens the Deals
 * screen, which reads them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using zalraLin.Adapters;
using zalraLin.AppCode;
using zalraLin.Models;
using zalraLin.WebClients;

namespace zalraLin
{
    [Activity(Label = "Places", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PlacesActivity : Activity
    {
        private ISharedPreferences _sharedStorage;
        /// <summary>
        /// Set only when the adapter is created, so a click position always indexes the same list
        /// the adapter shows.
        /// </summary>
        private List<Location> _places;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PlacesLayout);

            _sharedStorage = GetSharedPreferences(StaticUtilities.StaticSharedStorageName, FileCreationMode.Private);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerViewPlaces);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            Task.Run(() =>
            {
                List<Location> places = SharedClient.GetLocations().Result ?? new List<Location>();
                // Without a stored position, both values read "UNKNOWN", which does not parse, so
                // every place gets the 99999999 sentinel.
                string latitude = _sharedStorage.GetString("UserLocationLatitude", "UNKNOWN");
                string longitude = _sharedStorage.GetString("UserLocationLongitude", "UNKNOWN");
                foreach (var place in places)
                {
                    place.DistanceFrom = StaticUtilities.DistanceInMiles(latitude, longitude, place.Latitude, place.Longitude);
                }

                RunOnUiThread(() =>
                {
                    _places = places;
                    var placesAdapter = new PlacesAdapter(_places, Resources.DisplayMetrics.Density, Resources.Configuration.ScreenWidthDp);
                    placesAdapter.ItemClick += PlacesAdapter_ItemClick;
                    recyclerView.SetAdapter(placesAdapter);
                });
            });
        }

        private void PlacesAdapter_ItemClick(object sender, int position)
        {
            // The Deals screen shows this place's deals
            _sharedStorage.Edit().Remove("MessagePromoId").Apply();
            _sharedStorage.Edit().PutString("PlacesLocationGuid", _places[position].XID).Apply();
            _sharedStorage.Edit().PutString("PlacesLocationName", _places[position].LocationName).Apply();

            // If a Deals screen is already in the task, ClearTop closes the screens above it. In
            // the standard launch mode that screen is then recreated, so OnCreate reads the new
            // place.
            using (var dealsActivity = new Intent(this, typeof(DealsActivity)))
            {
                dealsActivity.AddFlags(ActivityFlags.ClearTop);
                StartActivity(dealsActivity);
            }
        }
    }
}
