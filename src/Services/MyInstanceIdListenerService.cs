/*
 * Starts RegistrationIntentService each time Google Play services reports that this app's instance
 * ID token was refreshed.
 */
using Android.App;
using Android.Content;
using Android.Gms.Iid;

namespace zalraLin.Services
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
    class MyInstanceIdListenerService : InstanceIDListenerService
    {
        public override void OnTokenRefresh()
        {
            var intent = new Intent(this, typeof(RegistrationIntentService));
            StartService(intent);
        }
    }
}
