/*
 * Entry screen: it records the id of a message it was opened for, starts MainActivity, and
 * finishes itself.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using zalraLin.AppCode;

namespace zalraLin
{
    [Activity(Label = "zalraLin", MainLauncher = true, Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Started from a push notification? MainActivity goes on to the Messages screen
            int messageId = Intent.GetIntExtra("messageId", 0);
            // A missing extra reads as 0, and zero or negative ids are ignored, so a normal launch
            // stores nothing.
            if (messageId > 0)
            {
                var sharedStorage = GetSharedPreferences(StaticUtilities.StaticSharedStorageName, FileCreationMode.Private);
                sharedStorage.Edit().PutInt("NotificationMessageId", messageId).Apply();
            }

            using (var mainActivity = new Intent(this, typeof(MainActivity)))
            {
                mainActivity.AddFlags(ActivityFlags.ClearTop);
                StartActivity(mainActivity);
            }

            // Finishing keeps the splash off the back stack, so Back from MainActivity does not
            // return here.
            Finish();
        }
    }
}
