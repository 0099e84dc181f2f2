/*
 * Shared helpers for the screens: app-wide constants, a lazily loaded icon font, network,
 * permission and Play Services checks, a great-circle distance, string encryption for the web API,
 * and the device registration call. Encrypt and Decrypt build the same key and IV, so text from
 * Encrypt round-trips through Decrypt. UpdateTableDevices reads device specs that other code has
 * already written to the local store. It must therefore run after they are saved, as
 * RegistrationIntentService does with the token.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Graphics;
using Android.Net;
using Android.Support.V4.Content;
using zalraLin.Models;
using zalraLin.SqLiteRepositories;
using zalraLin.WebClients;

namespace zalraLin.AppCode
{
    public static class StaticUtilities
    {
        public static readonly string StaticSharedStorageName = "zalraLinSharedStorage";
        public static readonly string StaticCompanyIdString = "5A1C7E42-9B3D-4F08-A6E1-2D7C9F0B3E15";
        public static readonly string StaticMessageTitle = "zalraLin Loyalty";
        public static readonly string StaticChannelName = "zalraLinMessages";
        public static readonly string StaticGcmSenderId = "YOUR_GCM_SENDER_ID";
        private static readonly string _encryptionPassphrase = "YOUR_ENCRYPTION_PASSPHRASE";

        // Where the loyalty web API lives, from the WEBAPI_URL setting
        public static readonly string StaticWebApiUrl = Environment.GetEnvironmentVariable("WEBAPI_URL") ?? "https://webapi.loyalty-service.example/";
        /// <summary>
        /// Static initializers run in textual order, so StaticWebApiUrl is already set here. Moving
        /// this line above it would leave just "Images/".
        /// </summary>
        public static readonly string StaticWebApiImagesUrl = StaticWebApiUrl + "Images/";

        // FontAwesome 4.7 glyphs
        public static readonly string StaticFontHamburger = "\uf0c9";
        public static readonly string StaticFontSettings = "\uf013";
        public static readonly string StaticFontDeals = "\uf02c";
        public static readonly string StaticFontRewards = "\uf06b";
        public static readonly string StaticFontPlaces = "\uf041";
        public static readonly string StaticFontFeedback = "\uf075";
        public static readonly string StaticFontInbox = "\uf01c";

        private static Typeface _fontAwesome;
        /// <summary>
        /// Loaded from the app's assets on the first read and cached for later reads.
        /// Application.Context must be set before that first read.
        /// </summary>
        public static Typeface StaticFontAwesome
        {
            get
            {
                if (_fontAwesome == null)
                {
                    _fontAwesome = Typeface.CreateFromAsset(Application.Context.Assets, "fontawesome-webfont.ttf");
                }
                return _fontAwesome;
            }
        }

        /// <summary>
        /// Returns false when ActiveNetworkInfo is null (no active network), as well as when a
        /// network exists but is not connected.
        /// </summary>
        public static bool CheckConnection(Context context)
        {
            var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }

        public static bool LocationAccessPermissionGranted(Context context)
        {
            return ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted;
        }

        public static bool IsPlayServicesAvailable(Context context)
        {
            return GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context) == ConnectionResult.Success;
        }

        // Miles between the user's stored position and a place, to one decimal; 99999999 when the position is UNKNOWN
        public static double DistanceInMiles(string fromLatitude, string fromLongitude, double toLatitude, double toLongitude)
        {
            double latitude, longitude;
            // Any text that is not a number lands here, such as the "UNKNOWN" default the Places
            // screen reads. Callers get the sentinel rather than an exception.
            if (!double.TryParse(fromLatitude, out latitude) || !double.TryParse(fromLongitude, out longitude))
            {
                return 99999999;
            }

            double radians = Math.PI / 180;
            // Haversine formula with an earth radius of 3958.8 miles. Example: from (0, 0) to (0,
            // 1), a = sin²(0.5°) ≈ 0.0000762 and 2·asin(√a) ≈ 0.017453 rad. Times 3958.8 that is
            // 69.09, rounded to 69.1 miles.
            double a = Math.Pow(Math.Sin((toLatitude - latitude) * radians / 2), 2)
                + Math.Cos(latitude * radians) * Math.Cos(toLatitude * radians) * Math.Pow(Math.Sin((toLongitude - longitude) * radians / 2), 2);
            return Math.Round(3958.8 * 2 * Math.Asin(Math.Sqrt(a)), 1);
        }

        // AES (CBC, PKCS7) with the key and IV made from the passphrase, as the web API expects
        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // SHA-256 yields 32 bytes, an AES-256 key, and MD5 yields 16 bytes, the block size the
            // IV needs. Both come from the same passphrase, so the web API has to derive them the
            // same way.
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(_encryptionPassphrase));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(_encryptionPassphrase));
            return aes;
        }

        public static string Encrypt(string plainText)
        {
            // A fresh Aes object is made for each call and disposed by the using block, so calls
            // share no cipher state.
            using (var aes = CreateAes())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string Decrypt(string cipherText)
        {
            using (var aes = CreateAes())
            {
                byte[] bytes = Convert.FromBase64String(cipherText);
                // Throws FormatException for text that is not Base64, and CryptographicException
                // when the final block's padding does not check out, as with a different key.
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        // Register this device (and its GCM token) with the web API
        public async static System.Threading.Tasks.Task<int> UpdateTableDevices(Context context)
        {
            // A spec missing from the store leaves its property null rather than throwing, because
            // of the ?. reads.
            var device = new Device()
            {
                CompanyXID = StaticCompanyIdString,
                DeviceId = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceId")?.KeyValue,
                DeviceType = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceType")?.KeyValue,
                RegistrationToken = DeviceSpecsRepository.ReadDeviceSpecByKeyName("RegistrationToken")?.KeyValue,
                InstallPostalCode = DeviceSpecsRepository.ReadDeviceSpecByKeyName("InstallPostalCode")?.KeyValue
            };

            return await SharedClient.UpSertTableDevices(device);
        }
    }
}
