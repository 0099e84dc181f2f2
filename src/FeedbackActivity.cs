/*
 * Sends the user's feedback. On the Send click, the typed address and message go to the web API on
 * a pool thread, along with the company id and the stored device id. A thank-you toast then shows
 * and the screen closes.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using zalraLin.AppCode;
using zalraLin.Models;
using zalraLin.SqLiteRepositories;
using zalraLin.WebClients;

namespace zalraLin
{
    [Activity(Label = "Feedback", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FeedbackActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.FeedbackLayout);

            FindViewById<Button>(Resource.Id.buttonSend).Click += SendButton_Click;
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // The views are read here on the UI thread, before the work moves off it.
            var email = new Email()
            {
                CompanyXID = StaticUtilities.StaticCompanyIdString,
                DeviceId = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceId")?.KeyValue,
                FromAddress = FindViewById<EditText>(Resource.Id.editTextEmailAddress).Text,
                Body = FindViewById<EditText>(Resource.Id.editTextMessage).Text
            };

            Task.Run(() =>
            {
                // If the send fails, Wait throws inside the task, so no toast appears and the
                // screen stays open.
                SharedClient.InsertEmail(email).Wait();

                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Thank you for your feedback!", ToastLength.Long).Show();
                    Finish();
                });
            });
        }
    }
}
