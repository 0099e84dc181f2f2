/*
 * Logs a loyalty card in and shows its points and club balances. The login text comes from shared
 * preferences, and on Login the web API checks the card number and password. Only a valid card
 * leads on to two more calls, for points and then for clubs. Both run one after the other on a
 * pool thread, and a single UI update then shows both results.
 */
using System;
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
    [Activity(Label = "Rewards", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RewardsActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RewardsLayout);

            var sharedStorage = GetSharedPreferences(StaticUtilities.StaticSharedStorageName, FileCreationMode.Private);
            // Empty when no login text has been stored.
            FindViewById<TextView>(Resource.Id.textViewRewardsLoginText).Text = sharedStorage.GetString("CompanyRewardsLoginText", "");
            FindViewById<Button>(Resource.Id.buttonLogin).Click += LoginButton_Click;
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            var validateCardRequest = new ValidateCardRequest()
            {
                CardNumber = FindViewById<EditText>(Resource.Id.editTextCardNumber).Text,
                Password = FindViewById<EditText>(Resource.Id.editTextPassword).Text
            };

            Task.Run(() =>
            {
                ValidateCardResponse card = SharedClient.ValidatePostGresCredentials(validateCardRequest).Result;
                // A null reply or a CardID of "0" counts as a failed login. The method returns
                // before any points or clubs are fetched.
                if (card == null || card.CardID == "0")
                {
                    RunOnUiThread(() => Toast.MakeText(this, "The card number or password is not valid.", ToastLength.Long).Show());
                    return;
                }

                ValidateCardResponse cardPoints = SharedClient.GetCardPointsRizurBunker(card).Result;
                List<CardClub> cardClubs = SharedClient.SelectCardMemberClubsRizurBunker(card).Result ?? new List<CardClub>();

                RunOnUiThread(() =>
                {
                    // Missing points or "-1" give a toast, but the clubs list below is still
                    // filled.
                    if (cardPoints == null || cardPoints.CurrentPoints == "-1")
                    {
                        Toast.MakeText(this, "Your points are not available right now.", ToastLength.Long).Show();
                    }
                    else
                    {
                        FindViewById<TextView>(Resource.Id.textViewPoints).Text = cardPoints.CurrentPoints + " points";
                    }

                    // Each club becomes "name: balance", so a club "Gold" with balance 12 shows
                    // "Gold: 12". A null club list was replaced by an empty one above, which gives
                    // no rows.
                    List<string> rows = cardClubs.Select(c => c.ClubName + ": " + c.Balance).ToList();
                    FindViewById<ListView>(Resource.Id.listViewClubs).Adapter = new ArrayAdapter<string>(this, Resource.Layout.listviewitemtext, Resource.Id.textViewItem, rows);
                });
            });
        }
    }
}
