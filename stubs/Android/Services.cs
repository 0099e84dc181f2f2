// Stand-in of Google Play services (Android.Gms.Gcm, .Iid, .Common), Square.Picasso and Plugin.Geolocator:
// only the members that the app calls. Tokens and positions come from StandIn.Device.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using StandIn;

namespace Android.Gms.Gcm
{
    public abstract class GcmListenerService : Service
    {
        public virtual void OnMessageReceived(string from, Bundle data) { }
    }

    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScope = "GCM";
    }
}

namespace Android.Gms.Iid
{
    public abstract class InstanceIDListenerService : Service
    {
        public virtual void OnTokenRefresh() { }
    }

    public class InstanceID
    {
        public static InstanceID GetInstance(Context context) => new InstanceID();
        /// <summary>
        /// Ignores all three arguments and returns the device's token at once, whereas the real
        /// InstanceID.GetToken blocks on a network request and can throw IOException.
        /// </summary>
        public string GetToken(string authorizedEntity, string scope, Bundle options) => Device.Token;
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Always reports success, whereas the real check can return an error code when Play
        /// services are missing or out of date.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}

namespace Square.Picasso
{
    public class Picasso
    {
        static readonly HttpClient _http = new HttpClient();
        public static Picasso With(Context context) => new Picasso();
        public RequestCreator Load(int resourceId) => new RequestCreator { Drawable = resourceId };
        public RequestCreator Load(string path) => new RequestCreator { Url = path };

        public class RequestCreator
        {
            internal int? Drawable, PlaceholderId, ErrorId;
            internal string Url;
            public RequestCreator Placeholder(int resourceId) { PlaceholderId = resourceId; return this; }
            public RequestCreator Error(int resourceId) { ErrorId = resourceId; return this; }

            public void Into(ImageView target)
            {
                target.Image = Device.DrawableName(Drawable ?? PlaceholderId);
                if (Url == null) return;
                Task.Run(async () =>
                {
                    bool ok = false;
                    try { ok = (await _http.GetAsync(Url)).IsSuccessStatusCode; } catch { }
                    Device.Post(() => target.Image = ok ? Url.Substring(Url.LastIndexOf('/') + 1) : Device.DrawableName(ErrorId ?? PlaceholderId));
                });
            }
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetLastKnownLocationAsync();
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Locator();

        class Locator : IGeolocator
        {
            public double DesiredAccuracy { get; set; }
            public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Device.Location);
        }
    }
}
