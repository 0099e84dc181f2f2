/*
 * Shows a list of deals. It reads the ids that the Places and message screens left in shared
 * preferences and picks a heading. It then fetches the matching promotions off the UI thread and
 * posts a plain text list back to the UI thread. A stored message promotion id takes priority over
 * a stored place id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using zalraLin.AppCode;
using zalraLin.Models;
using zalraLin.WebClients;

namespace zalraLin
{
    [Activity(Label = "Deals", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DealsActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DealsLayout);

            // The deal of a message, else the deals at the chosen place, else all of them
            var sharedStorage = GetSharedPreferences(StaticUtilities.StaticSharedStorageName, FileCreationMode.Private);
            var promotionRequest = new PromotionRequest()
            {
                CompanyXID = StaticUtilities.StaticCompanyIdString,
                LocationXID = sharedStorage.GetString("PlacesLocationGuid", null),
                PromotionXID = sharedStorage.GetString("MessagePromoId", null)
            };

            var titleTextView = FindViewById<TextView>(Resource.Id.textViewDealsTitle);
            titleTextView.Text = promotionRequest.PromotionXID != null ? "Your message's deal"
                : promotionRequest.LocationXID != null ? "Deals at " + sharedStorage.GetString("PlacesLocationName", "") : "All deals";

            // The .Result calls block only this pool thread; the list view is touched only inside
            // RunOnUiThread.
            Task.Run(() =>
            {
                List<Promotion> deals;
                if (promotionRequest.PromotionXID != null)
                {
                    // The single promotion is wrapped in a list so both branches feed the same row
                    // building below.
                    deals = new List<Promotion>() { SharedClient.SelectPromotionMessageInfo(promotionRequest).Result };
                }
                else
                {
                    deals = SharedClient.GetDeals(promotionRequest).Result;
                }

                // A null list becomes empty and null entries are skipped, so the screen shows no
                // rows rather than failing. Each row is the title, a line break, then the
                // description.
                List<string> rows = (deals ?? new List<Promotion>()).Where(d => d != null).Select(d => d.Title + "\n" + d.Description).ToList();
                RunOnUiThread(() =>
                {
                    FindViewById<ListView>(Resource.Id.listViewDeals).Adapter = new ArrayAdapter<string>(this, Resource.Layout.listviewitemtext, Resource.Id.textViewItem, rows);
                });
            });
        }
    }
}
