/*
 * Gets a GCM token for the sender id, saves it in the local device specs, then registers the
 * device with the web API. OnHandleIntent runs on the IntentService's worker thread, so the
 * blocking token call and the Wait stay off the UI thread.
 */
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Iid;
using zalraLin.AppCode;
using zalraLin.SqLiteRepositories;

namespace zalraLin.Services
{
    [Service(Exported = false)]
    class RegistrationIntentService : IntentService
    {
        public RegistrationIntentService() : base("RegistrationIntentService")
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            // Get the GCM token, keep it, and register this device with it
            var instanceId = InstanceID.GetInstance(this);
            string token = instanceId.GetToken(StaticUtilities.StaticGcmSenderId, GoogleCloudMessaging.InstanceIdScope, null);
            // This must come before UpdateTableDevices, which reads RegistrationToken back from
            // this store.
            DeviceSpecsRepository.UpSertDeviceSpec("RegistrationToken", token);

            StaticUtilities.UpdateTableDevices(ApplicationContext).Wait();
        }
    }
}
