// Stand-in of the Android SDK's app model (Android.App, .Content, .OS, .Runtime, .Provider, .Locations, .Net, Android.Manifest):
// only the members that the app calls; the work is done by StandIn.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    public class Application
    {
        public static Context Context { get; set; }
    }

    public class Activity : Context
    {
        internal View Content;
        public Intent Intent { get; set; }
        public string Title { get; set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => Content = Device.Inflate(layoutResID, this);
        public View FindViewById(int id) => Content?.FindViewById<View>(id);
        public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);
        /// <summary>
        /// This stub hands every action to Device.Post. Android instead runs the action at once
        /// when called on the UI thread and posts it otherwise.
        /// </summary>
        public void RunOnUiThread(Action action) => Device.Post(action);
        public void Finish() => Device.Post(() => Device.Finish(this));
    }

    public abstract class Service : Context { }

    public abstract class IntentService : Service
    {
        protected IntentService(string name) { }
        protected internal abstract void OnHandleIntent(Intent intent);
    }

    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000 }
    public enum NotificationImportance { Default = 3 }
    public enum NotificationVisibility { Public = 1 }

    public class PendingIntent
    {
        Intent _intent;
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { _intent = intent };
        public void Send() => Application.Context.StartActivity(_intent);
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public class Notification
    {
        public string Title, Text;
        public PendingIntent ContentIntent;

        public class Builder
        {
            readonly Notification _n = new Notification();
            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetTicker(string text) => this;
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetChannelId(string channelId) => this;
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Notification Build() => _n;
        }
    }

    public class NotificationManager
    {
        /// <summary>
        /// Does nothing in this stub; Android registers the channel with the system.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) => Device.Notify(notification);
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000 }
    public enum FileCreationMode { Private = 0 }

    public class Context
    {
        public const string NotificationService = "notification", ConnectivityService = "connectivity";
        public Context ApplicationContext => Android.App.Application.Context;
        public Resources Resources { get; } = new Resources();
        public AssetManager Assets { get; } = new AssetManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Device.SharedPreferences(name);
        public void StartActivity(Intent intent) => Device.Post(() => Device.Start(intent));
        /// <summary>
        /// Each call here creates a new service and runs it on its own pool task. Android's
        /// IntentService instead queues intents and handles them one at a time on a single worker
        /// thread.
        /// </summary>
        public void StartService(Intent intent) => Task.Run(() => ((Android.App.IntentService)Device.Create(intent.Component)).OnHandleIntent(intent));
        /// <summary>
        /// Any name other than the notification service yields a ConnectivityManager in this stub,
        /// whereas Android returns null for a name it does not know.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new Android.App.NotificationManager() : new Android.Net.ConnectivityManager();
    }

    public class Intent : IDisposable
    {
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
        public Intent(Context context, Type type) { Component = type; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, int value) { _extras[name] = value; return this; }
        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) ? (int)v : defaultValue;
        public void Dispose() { }
    }

    public class ContentResolver { }

    public class AssetManager
    {
        public System.IO.Stream Open(string fileName) => Device.App.GetManifestResourceStream("assets/" + fileName) ?? throw new System.IO.FileNotFoundException(fileName);
    }

    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
    }

    public class Configuration
    {
        /// <summary>
        /// Fixed values in this stub, as is the density of 2 below; Android reports the device's
        /// own configuration.
        /// </summary>
        public int ScreenWidthDp => 360;
        public int ScreenHeightDp => 640;
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Portrait = 1 }
    public enum LaunchMode { SingleTask = 2 }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density => 2f;
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v : null;
    }

    public static class Build
    {
        public static string Serial => "unknown";
    }
}

namespace Android.Runtime
{
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// The setting name is ignored in this stub; Android returns the value stored under
            /// that name.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => Device.AndroidId;
        }
    }
}

namespace Android.Locations
{
    public class Address
    {
        public string PostalCode { get; set; }
    }

    public class Geocoder
    {
        // The stand-in's table of postal codes: code, latitude, longitude
        static readonly (string Code, double Lat, double Lon)[] _postalCodes =
        {
            ("10001", 40.7506, -73.9972), ("60601", 41.8858, -87.6181), ("94103", 37.7725, -122.4147),
            ("73301", 30.2672, -97.7431), ("98101", 47.6101, -122.3344), ("02108", 42.3576, -71.0684)
        };

        public Geocoder(Context context) { }

        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
        {
            // Answers only from the fixed table, within one degree of latitude and longitude,
            // nearest first. Android's Geocoder asks a geocoding backend instead.
            var near = _postalCodes.Where(p => Math.Abs(p.Lat - latitude) < 1 && Math.Abs(p.Lon - longitude) < 1)
                .OrderBy(p => Math.Pow(p.Lat - latitude, 2) + Math.Pow(p.Lon - longitude, 2))
                .Take(maxResults).Select(p => new Address { PostalCode = p.Code });
            return Task.FromResult<IList<Address>>(near.ToList());
        }
    }
}

namespace Android.Net
{
    public class NetworkInfo
    {
        /// <summary>
        /// Always true in this stub, whereas on Android a network can be present but not connected.
        /// </summary>
        public bool IsConnected => true;
    }

    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => Device.Offline ? null : new NetworkInfo();
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}
