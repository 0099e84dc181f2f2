/*
 * Lists the messages for this device and company and opens or deletes them on request. Each
 * OnStart fetches the messages on a pool thread. Back on the UI thread, it replaces _messages and
 * builds a new adapter over them. Tapping a row marks the message viewed and may jump to
 * DealsActivity, with the message's promotion id left in shared preferences. The delete button
 * removes checked messages on the server one by one, then from _messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using zalraLin.Adapters;
using zalraLin.AppCode;
using zalraLin.Models;
using zalraLin.SqLiteRepositories;
using zalraLin.WebClients;

namespace zalraLin
{
    [Activity(Label = "Messages", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MessagesActivity : Activity
    {
        private ISharedPreferences _sharedStorage;
        private RecyclerView _recyclerView;
        private MessagesAdapter _messagesAdapter;
        /// <summary>
        /// Starts empty, so a delete before the first fetch finds nothing checked.
        /// </summary>
        private List<MessageModel> _messages = new List<MessageModel>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MessagesLayout);

            _sharedStorage = GetSharedPreferences(StaticUtilities.StaticSharedStorageName, FileCreationMode.Private);
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerViewMessages);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            FindViewById<Button>(Resource.Id.buttonDelete).Click += DeleteButton_Click;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // We are here, so the push notification is dealt with
            _sharedStorage.Edit().Remove("NotificationMessageId").Apply();

            var messagesRequest = new MessagesRequest()
            {
                CompanyXID = StaticUtilities.StaticCompanyIdString,
                DeviceId = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceId")?.KeyValue
            };

            Task.Run(() =>
            {
                // A null answer becomes an empty list, so an adapter with no rows is still set.
                List<MessageModel> messages = SharedClient.SelectMessages(messagesRequest).Result ?? new List<MessageModel>();

                // Views and _messages are touched only on the UI thread, where the click handlers
                // also run.
                RunOnUiThread(() =>
                {
                    _messages = messages;
                    _messagesAdapter = new MessagesAdapter(_messages, Resources.Configuration.ScreenWidthDp, Resources.DisplayMetrics.Density);
                    _messagesAdapter.ItemClick += MessagesAdapter_ItemClick;
                    _recyclerView.SetAdapter(_messagesAdapter);
                });
            });
        }

        private void MessagesAdapter_ItemClick(object sender, int position)
        {
            MessageModel message = _messages[position];
            if (!message.Viewed)
            {
                // The task is not awaited, so the row is marked viewed locally at once, whatever
                // the server call does.
                var viewedTask = SharedClient.UpdateMessageAsViewed(message.XID);
                message.Viewed = true;
                _messagesAdapter.NotifyItemChanged(position);
            }

            // Show the deal that came with this message
            if (!string.IsNullOrEmpty(message.PromotionXID))
            {
                _sharedStorage.Edit().PutString("MessagePromoId", message.PromotionXID).Apply();

                using (var dealsActivity = new Intent(this, typeof(DealsActivity)))
                {
                    // With ClearTop, a DealsActivity already in the back stack comes forward, and
                    // the activities above it, this one included, are closed.
                    dealsActivity.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(dealsActivity);
                }
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // The list is copied up front, so checks changed during the deletes don't alter what
            // is removed.
            List<MessageModel> checkedMessages = _messages.Where(m => m.Checked).ToList();

            Task.Run(() =>
            {
                foreach (var message in checkedMessages)
                {
                    // Each delete is waited for in turn; if one throws, the task ends and nothing
                    // is removed from the list.
                    SharedClient.DeleteMessage(message.XID).Wait();
                }

                RunOnUiThread(() =>
                {
                    _messages.RemoveAll(m => checkedMessages.Contains(m));
                    // Null-safe, since the deletes can finish before the first fetch has built the
                    // adapter.
                    _messagesAdapter?.NotifyDataSetChanged();
                });
            });
        }
    }
}
