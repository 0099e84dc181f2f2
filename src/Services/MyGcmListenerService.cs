/*
 * Turns each incoming GCM push message into a system notification. The bundle's "message" value
 * becomes the text, and StaticUtilities.StaticMessageTitle becomes the title. Tapping the
 * notification opens SplashActivity once, through a one-shot PendingIntent. The notification is
 * first posted on a channel; if any step of that throws, it is posted again without one.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;
using Android.Gms.Gcm;
using Android.Util;
using Android.Media;
using zalraLin.AppCode;
using zalraLin.SqLiteRepositories;
using zalraLin.Models;

namespace zalraLin.Services
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    class MyGcmListenerService : GcmListenerService
    {
        public override void OnMessageReceived(string from, Bundle data)
        {
            string message = data.GetString("message");
            string title = StaticUtilities.StaticMessageTitle;

            var intent = new Intent(this, typeof(SplashActivity));
            // Every notification carries the same fixed extra, messageId = 1, whatever message was
            // pushed.
            intent.PutExtra("messageId", 1);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            try
            {
                // Creating a channel whose id already exists does not make a duplicate, so this
                // can run on every message. Notification channels exist only on newer Android
                // versions; where they are missing, this block throws into the catch below.
                NotificationChannel channel = new NotificationChannel(StaticUtilities.StaticChannelName, "Messages", NotificationImportance.Default);
                channel.LockscreenVisibility = NotificationVisibility.Public;
                NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);

                var notificationBuilder = new Notification.Builder(this)
             .SetSmallIcon(Resource.Drawable.notification_template_icon_low_bg)
             .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon))
             .SetTicker(title)
             .SetContentTitle(title)
             .SetContentText(message)
             .SetAutoCancel(true)
             .SetChannelId(StaticUtilities.StaticChannelName)
             .SetContentIntent(pendingIntent);

                // Notification id 0 is reused, so each new message replaces the one still on
                // screen instead of stacking.
                notificationManager.Notify(0, notificationBuilder.Build());
            }
            catch 
            {
                // This is the same notification without SetChannelId, used when the channel path
                // threw.
                var notificationBuilder = new Notification.Builder(this)
              .SetSmallIcon(Resource.Drawable.notification_template_icon_low_bg)
              .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon))
              .SetTicker(title)
              .SetContentTitle(title)
              .SetContentText(message)
              .SetAutoCancel(true)
              .SetContentIntent(pendingIntent);
                NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.Notify(0, notificationBuilder.Build());
            }


        }
    }
}
