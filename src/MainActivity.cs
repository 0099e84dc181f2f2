/*
 * Main menu screen: it checks connectivity, builds a header with a slide-out navigation drawer,
 * and shows four large tiles (Deals, Rewards, Places, Feedback) sized from the screen's dp
 * dimensions. Each time the screen starts, ContinueOnStartMethod wires up the views and event
 * handlers and shows the announcement text. That text is cached in shared preferences and fetched
 * in the background the first time. On the first run only, fine location permission is requested,
 * and SetPermissionsAndStartupParams then saves device identity, location and install postal code
 * to the SQLite DeviceSpecs table and copies those rows into shared preferences. Navigation from
 * tiles, drawer items and the settings icon all goes through NavigationButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Square.Picasso;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using zalraLin.AppCode;
using zalraLin.Adapters;
using zalraLin.HelperActivities;
using zalraLin.Models;
using zalraLin.Services;
using zalraLin.SqLiteEntities;
using zalraLin.SqLiteRepositories;

namespace zalraLin
{
    /// <summary>
    /// SingleTask with ClearTaskOnLaunch keeps one instance of this screen at the root of its task,
    /// and the portrait lock means the dp sizes computed below are only ever based on portrait
    /// dimensions.
    /// </summary>
    [Activity(Label = "MainScreen", MainLauncher = false, ClearTaskOnLaunch = true, LaunchMode = LaunchMode.SingleTask, Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]

    public class MainActivity : Activity
    {
        /// <summary>
        /// Pixels per dp, read once when the class loads. Every size below is built as dp * factor
        /// * density + 0.5, so the int cast rounds to the nearest pixel instead of truncating.
        /// </summary>
        private static float _deviceDensityScale = Application.Context.Resources.DisplayMetrics.Density;

        /// <summary>
        /// Left null until ContinueOnStartMethod opens the preferences file, so it is only set once
        /// a start has passed the connection check.
        /// </summary>
        private ISharedPreferences _sharedStorage;

        /// <summary>
        /// Holds entries shaped "icon|Label", used both by the drawer adapter and to map a tapped
        /// position back to a navigation name.
        /// </summary>
        private List<string> _mLeftItems;
        private ListView _mLeftDrawer;
        private TextView _tvHeaderBars;
        private TextView _tvHeaderSettings;
        private DrawerLayout _drawerLeftLayout;
        /// <summary>
        /// Tile containers. Each holds a LinearLayout whose first child is the icon TextView and
        /// whose second child is the caption.
        /// </summary>
        private RelativeLayout _dealsRL;
        private RelativeLayout _rewardsRL;
        private RelativeLayout _placesRL;
        private RelativeLayout _feedbackRL;

        /// <summary>
        /// Only the layout is set here; all wiring happens in OnStart, which runs on every return
        /// to the screen and not just at creation.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When offline the layout is never inflated, so later code has to check for the drawer
            // view before touching any views.
            if (!StaticUtilities.CheckConnection(ApplicationContext))
            {
                SendToNoInternetActivity();
            }
            else
            {
                // Set our view from the "main" layout resource
                SetContentView(Resource.Layout.MainLayout);
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        /// <summary>
        /// Runs after OnStart, so _sharedStorage is only null here when OnStart found no connection
        /// and never opened the preferences.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (_sharedStorage == null)
            {
                return;
            }

            // Check if we were restarted due to a push notification
            int notificationMessageId = _sharedStorage.GetInt("NotificationMessageId", 0);

            // A positive stored id sends the user on to the messages screen. Nothing in this
            // method removes the key, so the redirect repeats on every resume while the value
            // stays above zero.
            if (notificationMessageId > 0)
            {
                using (var messagesActivity = new Intent(this, typeof(MessagesActivity)))
                {
                    messagesActivity.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(messagesActivity);
                }
            }
        }

        /// <summary>
        /// Repeats the connectivity check on every start, which covers a screen that was created
        /// offline and is now shown again with a connection.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            if (!StaticUtilities.CheckConnection(ApplicationContext))
            {
                SendToNoInternetActivity();
            }
            else
            {
                // No layout was set if there was no connection when this activity was created
                if (FindViewById(Resource.Id.main_drawer_layout) == null)
                {
                    // Late inflation for the case where OnCreate skipped SetContentView because
                    // there was no connection at that time.
                    SetContentView(Resource.Layout.MainLayout);
                }

                // Must come after the layout exists, because it looks up views by id and opens
                // _sharedStorage, which the permission flow relies on later.
                ContinueOnStartMethod();

                // First time through...
                DeviceSpec permissionsRequestedSpec = DeviceSpecsRepository.ReadDeviceSpecByKeyName("PermissionsRequested");
                // The PermissionsRequested row in DeviceSpecs marks the first run. Once
                // SetPermissionsAndStartupParams has stored it, this whole block is skipped on
                // later starts.
                if (permissionsRequestedSpec == null)
                {
                    // Now request required permissions if we don't already have them
                    // (because once we have them, we get this screen every time!)
                    List<string> permissions = new List<string>();
                    // Fine location is the only permission gathered, so the list holds either zero
                    // or one entry.
                    if (StaticUtilities.LocationAccessPermissionGranted(ApplicationContext) == false)
                    {
                        permissions.Add(Android.Manifest.Permission.AccessFineLocation);
                    }
                    if (permissions.Count > 0)
                    {
                        // Request code 1 is never checked; OnRequestPermissionsResult carries on
                        // the same way whether the user grants or denies.
                        ActivityCompat.RequestPermissions(this, permissions.ToArray(), 1);
                    }
                    else
                    {
                        // Permission is already held, so there is no dialog and no callback; go
                        // straight to the startup work.
                        SetPermissionsAndStartupParams();
                    }
                }
            }
        }

        /// <summary>
        /// Called on every OnStart. It opens preferences, refreshes the announcement, builds the
        /// header, drawer and tiles, sizes text areas from the screen height, loads the logo and
        /// checks for a pending notification redirect.
        /// </summary>
        private void ContinueOnStartMethod()
        {
            // Get a reference to the shared storage settings
            if (_sharedStorage == null)
            {
                // The preferences file is opened once and kept for the life of the activity; the
                // background tasks below write through this same instance.
                _sharedStorage = GetSharedPreferences(StaticUtilities.StaticSharedStorageName, FileCreationMode.Private);
            }

            // Check if we need to get our "this company" record from the WebService
            string storedCompanyAnnouncementText = _sharedStorage.GetString("CompanyAnnouncementText", "");
            // The announcement text doubles as the "company data cached" flag. If the stored value
            // is empty, including when the server returned an empty announcement, the company data
            // is fetched again on every start.
            if (string.IsNullOrEmpty(storedCompanyAnnouncementText))
            {
                var getCompanyTask = GetCompanyData();
                // The continuation runs on a thread-pool thread after the fetch finishes, so the
                // view update must be sent to the UI thread.
                getCompanyTask.ContinueWith(t =>
                {
                    getCompanyTask.Dispose();

                    // Posted to the UI thread, so it runs after this method returns and its height
                    // overrides the smaller empty-text height set further down.
                    RunOnUiThread(() =>
                    {
                        UpdateAnnouncementText();
                    });
                });
            }
            else
            {
                // Cached text is shown at once without a network call.
                UpdateAnnouncementText();
            }

            // Current configuration dimensions in dp. Widths drive the tile size and heights drive
            // the text and logo areas.
            int screenWidthDp = ApplicationContext.Resources.Configuration.ScreenWidthDp;
            int screenHeightDp = ApplicationContext.Resources.Configuration.ScreenHeightDp;

            // Set the hamburger
            _tvHeaderBars = FindViewById<TextView>(Resource.Id.textview_header_bars);
            _tvHeaderBars.Typeface = StaticUtilities.StaticFontAwesome;
            _tvHeaderBars.Text = StaticUtilities.StaticFontHamburger;
            // Removing before adding keeps exactly one handler attached even though this method
            // runs on every start against the same views.
            _tvHeaderBars.Click -= TvHeaderBars_Click;
            _tvHeaderBars.Click += TvHeaderBars_Click;

            // Set the Settings
            _tvHeaderSettings = FindViewById<TextView>(Resource.Id.textview_header_settings);
            _tvHeaderSettings.Typeface = StaticUtilities.StaticFontAwesome;
            _tvHeaderSettings.Text = StaticUtilities.StaticFontSettings;
            _tvHeaderSettings.Click -= TvHeaderSettings_Click;
            _tvHeaderSettings.Click += TvHeaderSettings_Click;

            // Set the drawerLayout
            _drawerLeftLayout = FindViewById<DrawerLayout>(Resource.Id.main_drawer_layout);

            // Create the ListView with the screenNames array of strings
            var leftItems = new List<string>();
            // Each entry is the icon glyph and the label joined by '|'. The label part must match
            // a case in NavigationButtonClicked after upper-casing, or a tap does nothing.
            leftItems.Add(StaticUtilities.StaticFontDeals + "|Deals");
            leftItems.Add(StaticUtilities.StaticFontRewards + "|Rewards");
            leftItems.Add(StaticUtilities.StaticFontPlaces + "|Places");
            leftItems.Add(StaticUtilities.StaticFontFeedback + "|Feedback");
            leftItems.Add(StaticUtilities.StaticFontInbox + "|Messages");
            leftItems.Add(StaticUtilities.StaticFontSettings + "|Settings");

            // Kept in a field because LeftDrawer_ItemClick indexes it by the tapped position, so
            // the order here must match the adapter's order.
            _mLeftItems = leftItems;

            _mLeftDrawer = FindViewById<ListView>(Resource.Id.left_drawer);
            _mLeftDrawer.FastScrollEnabled = false;
            _mLeftDrawer.Adapter = new LeftDrawerAdapter(this, StaticUtilities.StaticFontAwesome, _mLeftItems);

            // Set the action to perform when an item in the listview is touched
            _mLeftDrawer.SetSelector(Resource.Drawable.DrawerSelectionBackground);
            // Same remove-then-add pattern as the header, for the same reason.
            _mLeftDrawer.ItemClick -= LeftDrawer_ItemClick;
            _mLeftDrawer.ItemClick += LeftDrawer_ItemClick;

            // Line this up
            _drawerLeftLayout.CloseDrawer(_mLeftDrawer);

            // Much more convenient just to set these as variables
            int iconImageWidthHeightInPixels = (int)(screenWidthDp * 0.375 * _deviceDensityScale + 0.5);

            // Set the deals link
            _dealsRL = FindViewById<RelativeLayout>(Resource.Id.relativelayout_deals_image);
            // Tiles are square at 37.5% of the screen width. For example, 360 dp wide at density 2
            // gives (int)(360 * 0.375 * 2 + 0.5) = 270 px per side.
            _dealsRL.LayoutParameters.Height = iconImageWidthHeightInPixels;
            _dealsRL.LayoutParameters.Width = iconImageWidthHeightInPixels;

            // The child indexes below assume the layout's fixed shape: LinearLayout at index 0,
            // holding the icon at 0 and the caption at 1. A different layout would make these
            // casts fail.
            var dealsLL = (LinearLayout)_dealsRL.GetChildAt(0);

            var dealsTV = (TextView)dealsLL.GetChildAt(0);
            dealsTV.Typeface = StaticUtilities.StaticFontAwesome;
            dealsTV.Text = StaticUtilities.StaticFontDeals;

            var dealsText = (TextView)dealsLL.GetChildAt(1);
            dealsText.Text = "Deals";

            _dealsRL.Clickable = true;
            _dealsRL.Click -= DealsRL_Click;
            _dealsRL.Click += DealsRL_Click;

            // Set the rewards link
            _rewardsRL = FindViewById<RelativeLayout>(Resource.Id.relativelayout_rewards);
            _rewardsRL.LayoutParameters.Height = iconImageWidthHeightInPixels;
            _rewardsRL.LayoutParameters.Width = iconImageWidthHeightInPixels;

            var rewardsLL = (LinearLayout)_rewardsRL.GetChildAt(0);

            var rewardsTV = (TextView)rewardsLL.GetChildAt(0);
            rewardsTV.Typeface = StaticUtilities.StaticFontAwesome;
            rewardsTV.Text = StaticUtilities.StaticFontRewards;

            var rewardsText = (TextView)rewardsLL.GetChildAt(1);
            rewardsText.Text = "Rewards";

            // Create rewards RelativeLayout
            _rewardsRL.Clickable = true;
            _rewardsRL.Click -= RewardsRL_Click;
            _rewardsRL.Click += RewardsRL_Click;

            // Set the places link
            _placesRL = FindViewById<RelativeLayout>(Resource.Id.relativelayout_places);
            _placesRL.LayoutParameters.Height = iconImageWidthHeightInPixels;
            _placesRL.LayoutParameters.Width = iconImageWidthHeightInPixels;

            var placesLL = (LinearLayout)_placesRL.GetChildAt(0);

            var placesTV = (TextView)placesLL.GetChildAt(0);
            placesTV.Typeface = StaticUtilities.StaticFontAwesome;
            placesTV.Text = StaticUtilities.StaticFontPlaces;

            var placesText = (TextView)placesLL.GetChildAt(1);
            placesText.Text = "Places";

            _placesRL.Clickable = true;
            _placesRL.Click -= PlacesRL_Click;
            _placesRL.Click += PlacesRL_Click;

            // Set the feedback link
            _feedbackRL = FindViewById<RelativeLayout>(Resource.Id.relativelayout_feedback);
            _feedbackRL.LayoutParameters.Height = iconImageWidthHeightInPixels;
            _feedbackRL.LayoutParameters.Width = iconImageWidthHeightInPixels;

            var feedbackLL = (LinearLayout)_feedbackRL.GetChildAt(0);

            var feedbackTV = (TextView)feedbackLL.GetChildAt(0);
            feedbackTV.Typeface = StaticUtilities.StaticFontAwesome;
            feedbackTV.Text = StaticUtilities.StaticFontFeedback;

            var feedbackText = (TextView)feedbackLL.GetChildAt(1);
            feedbackText.Text = "Feedback";

            _feedbackRL.Clickable = true;
            _feedbackRL.Click -= FeedbackRL_Click;
            _feedbackRL.Click += FeedbackRL_Click;

            // Okay, so we have enough room on bigger screens to add the announcement text
            float announcementHeightFraction = 0.05f;
            // This uses the value read at the start of the method. When the text is being fetched
            // it is still empty, so the smaller fraction applies until UpdateAnnouncementText
            // resizes the view.
            if (string.IsNullOrEmpty(storedCompanyAnnouncementText))
            {
                announcementHeightFraction = 0.035f;
            }

            TextView tempTextView = (TextView)FindViewById(Resource.Id.textview_mainscreen_wallet_hello_text);
            // Default greeting height is 4% of the screen height. At 500 dp and density 2 that is
            // (int)(500 * 0.04 * 2 + 0.5) = 40 px.
            tempTextView.LayoutParameters.Height = (int)(screenHeightDp * 0.04f * _deviceDensityScale + 0.5f);

            // Change this so that we have smaller screens I can work with
            if (screenHeightDp > 500)
            {
                // Above 500 dp the height becomes 3% of the screen plus a linear extra term. At
                // 640 dp and density 2: linThresh = 144 * 0.4286 / 2 ≈ 30.86, height = (int)(38.4
                // + 30.86 + 0.5) = 69 px. Just past the threshold, at 501 dp, it is only about 31
                // px, below the 40 px at 500 dp.
                var linThresh = (screenHeightDp - 496d) * 0.4286 / 2d;
                tempTextView.LayoutParameters.Height = (int)(screenHeightDp * 0.03f * _deviceDensityScale + linThresh + 0.5);
            }

            tempTextView = (TextView)FindViewById(Resource.Id.textview_mainscreen_announcement_text);
            // Announcement height is the fraction times 1.5 of the screen height. With text at 640
            // dp and density 2 this is 96 px before the large-screen adjustment.
            tempTextView.LayoutParameters.Height = (int)(screenHeightDp * announcementHeightFraction * 1.5 * _deviceDensityScale + 0.5);

            // Change this so that we have smaller screens I can work with
            if (screenHeightDp > 500)
            {
                // Same extra term with a larger slope. At 640 dp: 144 * 0.5714 / 2 ≈ 41.14, so the
                // height becomes (int)(96 + 41.14 + 0.5) = 137 px.
                var linThresh = (screenHeightDp - 496d) * 0.5714 / 2d;
                tempTextView.LayoutParameters.Height = (int)(screenHeightDp * announcementHeightFraction * 1.5 * _deviceDensityScale + linThresh + 0.5);
            }

            ImageView tempImageView = (ImageView)FindViewById(Resource.Id.imageview_business_logo);
            // The logo takes 22.5% of the screen height; the width stays as the layout defines it.
            tempImageView.LayoutParameters.Height = (int)(screenHeightDp * 0.225 * _deviceDensityScale + 0.5);

            // Picasso loads the bundled logo resource into the view, showing the placeholder
            // drawable until the load finishes.
            Picasso.With(tempImageView.Context).Load(Resource.Drawable.WhiteLogoIcon).Placeholder(Resource.Drawable.gummy_bear).Into(tempImageView);

            // Check if we were restarted due to a push notification
            int notificationMessageId = _sharedStorage.GetInt("NotificationMessageId", 0);

            // The same redirect check as OnResume. On a normal start both methods run, so each can
            // start the messages screen.
            if (notificationMessageId > 0)
            {
                using (var messagesActivity = new Intent(this, typeof(MessagesActivity)))
                {
                    messagesActivity.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(messagesActivity);
                }

            }
        }

        /// <summary>
        /// Reached either straight from OnStart or from the permission callback. It marks the first
        /// run as done, then runs the startup tasks in a chain.
        /// </summary>
        private void SetPermissionsAndStartupParams()
        {
            DeviceSpec permissionsRequestedSpec = DeviceSpecsRepository.ReadDeviceSpecByKeyName("PermissionsRequested");
            // The existence check stops a second PermissionsRequested row being created if this
            // runs more than once.
            if (permissionsRequestedSpec == null)
            {
                // Store one to indicate we have been through this function
                permissionsRequestedSpec = new DeviceSpec()
                {
                    KeyName = "PermissionsRequested",
                    KeyValue = "YES"
                };
                DeviceSpecsRepository.CreateDeviceSpec(permissionsRequestedSpec);
            }

            // StoreStartupParamsSqLite must finish before UpdateSharedStorage, because the copy
            // into preferences reads the DeviceSpecs rows that it writes.
            var storeStartupParamsSqLiteTask = StoreStartupParamsSqLite();
            storeStartupParamsSqLiteTask.ContinueWith(delegate
            {
                storeStartupParamsSqLiteTask.Dispose();

                // GetAwaiter only gets the awaiter object; the copy has already been started by
                // calling UpdateSharedStorage, and the code goes on without waiting for it.
                var updateSharedStorageTask = UpdateSharedStorage();
                updateSharedStorageTask.GetAwaiter();

                // Started right after the preference copy begins, not after it finishes; its task
                // is disposed once it completes.
                var updateTableDevicesTask = StaticUtilities.UpdateTableDevices(ApplicationContext);
                updateTableDevicesTask.ContinueWith(delegate {
                    updateTableDevicesTask.Dispose();
                });
            });
        }

        /// <summary>
        /// Reads the cached announcement, pads short text, and resizes the view with the same
        /// formula as ContinueOnStartMethod. That way the height matches whether the text was
        /// cached or has just been fetched.
        /// </summary>
        private void UpdateAnnouncementText()
        {
            int screenHeightDp = ApplicationContext.Resources.Configuration.ScreenHeightDp;
            float announcementHeightFraction = 0.05f;

            TextView tempTextView = (TextView)FindViewById(Resource.Id.textview_mainscreen_announcement_text);
            string storedCompanyAnnouncementText = _sharedStorage.GetString("CompanyAnnouncementText", "");

            // Empty text leaves the view's current text unchanged and only shrinks its height to
            // the 0.035 fraction.
            if (!string.IsNullOrEmpty(storedCompanyAnnouncementText))
            {
                // If too short, "center" it with spaces
                if (storedCompanyAnnouncementText.Length < 80)
                {
                    // Padding centres text shorter than 80 characters inside an 80-character
                    // string. For length 50: missing 30, PadRight to 80 - 15 = 65 adds 15 trailing
                    // spaces, and PadLeft to 80 adds 15 leading spaces.
                    int missingLength = 80 - storedCompanyAnnouncementText.Length;
                    // Integer division gives the extra space to the left when the gap is odd. For
                    // length 49: missing 31, PadRight to 65 adds 16 spaces, and PadLeft adds 15 to
                    // reach 80.
                    storedCompanyAnnouncementText = storedCompanyAnnouncementText.PadRight((80 - missingLength / 2), ' ');
                    storedCompanyAnnouncementText = storedCompanyAnnouncementText.PadLeft(80, ' ');
                }

                tempTextView.Text = storedCompanyAnnouncementText;
            }
            else
            {
                announcementHeightFraction = 0.035f;
            }

            // The formula must stay in step with the one in ContinueOnStartMethod, or the height
            // would change once the fetch finishes.
            tempTextView.LayoutParameters.Height = (int)(screenHeightDp * announcementHeightFraction * 1.5 * _deviceDensityScale + 0.5);

            // Change this so that we have smaller screens I can work with
            if (screenHeightDp > 500)
            {
                var linThresh = (screenHeightDp - 496d) * 0.5714 / 2d;
                tempTextView.LayoutParameters.Height = (int)(screenHeightDp * announcementHeightFraction * 1.5 * _deviceDensityScale + linThresh + 0.5);
            }

            // A TextView must be selected for marquee-style scrolling to run, if the layout sets
            // that ellipsize mode.
            tempTextView.Selected = true;
        }

        /// <summary>
        /// The grant results are ignored; StoreStartupParamsSqLite checks the permission again
        /// itself and stores "UNKNOWN" coordinates when it was denied.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            SetPermissionsAndStartupParams();
        }

        private void TvHeaderSettings_Click(object sender, EventArgs e)
        {
            using (var settingsActivity = new Intent(this, typeof(SettingsActivity)))
            {
                settingsActivity.AddFlags(ActivityFlags.ClearTop);
                StartActivity(settingsActivity);
            }
        }

        private void NavigationButtonClicked(string name)
        {
            // Upper-casing lets callers pass the mixed-case drawer labels and tile names. A name
            // that matches no case is ignored without an error.
            switch (name.ToUpper())
            {
                // Deals
                case "DEALS":
                    {
                        // Ready for use the next time we call the Places Screen
                        _sharedStorage.Edit().Remove("MessagePromoId").Apply();
                        // Clearing these keys means any selection left behind by an earlier visit
                        // does not carry over into the screen opened next.
                        _sharedStorage.Edit().Remove("PlacesLocationGuid").Apply();
                        _sharedStorage.Edit().Remove("PlacesLocationName").Apply();

                        using (var dealsActivity = new Intent(this, typeof(DealsActivity)))
                        {
                            dealsActivity.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(dealsActivity);
                        }
                        break;
                    }
                // Rewards
                case "REWARDS":
                    {
                        using (var rewardsActivity = new Intent(this, typeof(RewardsActivity)))
                        {
                            rewardsActivity.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(rewardsActivity);
                        }
                        break;
                    }
                // Places
                case "PLACES":
                    {
                        using (var placesActivity = new Intent(this, typeof(PlacesActivity)))
                        {
                            placesActivity.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(placesActivity);
                        }
                        break;
                    }
                //Feedback
                case "FEEDBACK":
                    {
                        using (var feedbackActivity = new Intent(this, typeof(FeedbackActivity)))
                        {
                            feedbackActivity.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(feedbackActivity);
                        }
                        break;
                    }
                // Messages
                case "MESSAGES":
                    {
                        using (var messagesActivity = new Intent(this, typeof(MessagesActivity)))
                        {
                            messagesActivity.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(messagesActivity);
                        }
                        break;
                    }
                // Settings
                case "SETTINGS":
                    {
                        using (var settingsActivity = new Intent(this, typeof(SettingsActivity)))
                        {
                            settingsActivity.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(settingsActivity);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Each tile handler passes the same label its drawer entry uses, so tiles and drawer reach
        /// the same screens.
        /// </summary>
        private void DealsRL_Click(object sender, EventArgs e)
        {
            NavigationButtonClicked("Deals");
        }

        private void RewardsRL_Click(object sender, EventArgs e)
        {
            NavigationButtonClicked("Rewards");
        }

        private void PlacesRL_Click(object sender, EventArgs e)
        {
            NavigationButtonClicked("Places");
        }

        private void FeedbackRL_Click(object sender, EventArgs e)
        {
            NavigationButtonClicked("Feedback");
        }

        /// <summary>
        /// The hamburger only opens the drawer; closing happens on item taps or through
        /// DrawerLayout's own gestures.
        /// </summary>
        private void TvHeaderBars_Click(object sender, EventArgs e)
        {
            _drawerLeftLayout.OpenDrawer(_mLeftDrawer);
        }

        private void LeftDrawer_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _drawerLeftLayout.CloseDrawer(_mLeftDrawer);
            // Unchecks the tapped row so the selector highlight does not stay on it when the user
            // comes back.
            _mLeftDrawer.SetItemChecked(e.Position, false);

            // Takes the label after the '|' separator, for example "Deals" from the Deals entry,
            // and sends it through the same switch as the tiles.
            var values = _mLeftItems[e.Position].Split('|');
            NavigationButtonClicked(values[1]);
        }

        /// <summary>
        /// ClearTop brings back an existing no-connection screen in this task instead of stacking
        /// another one.
        /// </summary>
        private void SendToNoInternetActivity()
        {
            using (var noInternetActivity = new Intent(this, typeof(NoInternetActivity)))
            {
                noInternetActivity.AddFlags(ActivityFlags.ClearTop);
                StartActivity(noInternetActivity);
            }
        }

        /// <summary>
        /// Detaches every handler attached in ContinueOnStartMethod. Each check guards against
        /// fields that were never set because the activity never got past the offline path.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_mLeftDrawer != null)
            {
                _mLeftDrawer.ItemClick -= LeftDrawer_ItemClick;
                // The drawer's Java wrapper is disposed and the field cleared. Any later access
                // would have to look the view up again.
                _mLeftDrawer.Dispose();
                _mLeftDrawer = null;
            }

            if (_tvHeaderBars != null)
            {
                _tvHeaderBars.Click -= TvHeaderBars_Click;
            }

            if (_tvHeaderSettings != null)
            {
                _tvHeaderSettings.Click -= TvHeaderSettings_Click;
            }

            ImageView tempImageView = (ImageView)FindViewById(Resource.Id.imageview_business_logo);
            if (tempImageView != null)
            {
                // Clears the logo bitmap set by Picasso so the view no longer holds it.
                tempImageView.SetImageBitmap(null);
            }

            if (_dealsRL != null)
            {
                _dealsRL.Click -= DealsRL_Click;
            }

            if (_rewardsRL != null)
            {
                _rewardsRL.Click -= RewardsRL_Click;
            }

            if (_placesRL != null)
            {
                _placesRL.Click -= PlacesRL_Click;
            }

            if (_feedbackRL != null)
            {
                _feedbackRL.Click -= FeedbackRL_Click;
            }

            System.GC.Collect();
        }

        /// <summary>
        /// Runs the web call on a thread-pool thread, blocking there on .Result, then writes six
        /// company fields to preferences. If the call throws, the task faults and nothing is
        /// written, though the continuation in ContinueOnStartMethod still runs.
        /// </summary>
        private async Task GetCompanyData()
        {
            await Task.Run(() => {
                CompanyNew tempCompany = WebClients.SharedClient.GetCompanyData().Result;
                // Each value goes through its own Edit/Apply, so the six writes are saved one at a
                // time rather than as one batch.
                _sharedStorage.Edit().PutString("CompanyAnnouncementText", tempCompany.AnnouncementText).Apply();
                _sharedStorage.Edit().PutString("CompanyOnlineRegistrationUrl", tempCompany.OnlineRegistrationUrl).Apply();
                _sharedStorage.Edit().PutString("CompanyRewardCardFilename", tempCompany.RewardCardFilename).Apply();
                _sharedStorage.Edit().PutString("CompanyRewardsLoginText", tempCompany.RewardsLoginText).Apply();
                _sharedStorage.Edit().PutString("CompanyCardPrefixes", tempCompany.CardPrefixes).Apply();
                _sharedStorage.Edit().PutString("CompanyLogoFilename", tempCompany.LogoFilename).Apply();
            });
        }

        /// <summary>
        /// Background startup work: records location or "UNKNOWN" placeholders, creates DeviceId
        /// and DeviceType rows only if missing, and starts push registration when it can.
        /// </summary>
        private async Task StoreStartupParamsSqLite()
        {
            await Task.Run(() =>
            {
                // Without permission the coordinates are set to the literal "UNKNOWN", the same
                // value GetCurrentLocation writes when no fix exists.
                if (StaticUtilities.LocationAccessPermissionGranted(ApplicationContext) == false)
                {
                    // Initializing the UserLocation in the SharedStorage
                    _sharedStorage.Edit().PutString("UserLocationLatitude", "UNKNOWN").Apply();
                    _sharedStorage.Edit().PutString("UserLocationLongitude", "UNKNOWN").Apply();
                }
                else
                {
                    // Get and store the latitude and longitude
                    var getCurrentLocationAsync = GetCurrentLocation();
                    getCurrentLocationAsync.GetAwaiter();
                }

                // Learn who we are - query local sql table first, we might have already been here
                DeviceSpec deviceSpec = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceId");
                // The device id is created once and then read from SQLite on every later run, so
                // it stays the same across starts.
                if (deviceSpec == null)
                {
                    // Go get the ANDROID_ID
                    try
                    {
                        // ANDROID_ID is read from the secure settings provider through this
                        // activity's ContentResolver.
                        deviceSpec = new DeviceSpec()
                        {
                            // Get the unique number assigned by Android to this specific device
                            KeyName = "DeviceId",
                            KeyValue = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId)
                        };

                        DeviceSpecsRepository.CreateDeviceSpec(deviceSpec);
                    }
                    catch
                    {
                        // Fall back to the device serial number
                        deviceSpec = new DeviceSpec()
                        {
                            KeyName = "DeviceId",
                            KeyValue = Android.OS.Build.Serial
                        };

                        // Only used when reading ANDROID_ID or creating the row throws. The serial
                        // number then becomes the stored id.
                        DeviceSpecsRepository.CreateDeviceSpec(deviceSpec);
                    }
                }

                // Same create-if-missing pattern; an exception while storing it is caught and
                // ignored, so the row may stay absent.
                deviceSpec = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceType");
                if (deviceSpec == null)
                {
                    try
                    {
                        deviceSpec = new DeviceSpec()
                        {
                            // The device type is stored as a number
                            KeyName = "DeviceType",
                            KeyValue = "2"
                        };

                        DeviceSpecsRepository.CreateDeviceSpec(deviceSpec);
                    }
                    catch
                    {
                    }
                }

                // Check if we have a connection and update the DeviceRegistration token
                if (StaticUtilities.CheckConnection(ApplicationContext) && StaticUtilities.IsPlayServicesAvailable(ApplicationContext))
                {
                    // The registration service is only started when there is a connection and Play
                    // Services is available; otherwise no token update is attempted on this run.
                    var intent = new Intent(this, typeof(RegistrationIntentService));
                    StartService(intent);
                }
            });
        }

        /// <summary>
        /// Uses the last known position, not a fresh fix. It saves coordinates, and on the first
        /// successful lookup also the install postal code. Any exception is swallowed, leaving
        /// earlier stored values in place.
        /// </summary>
        private async Task GetCurrentLocation()
        {
            try
            {
                // Get and store the latitude and longitude
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                // This can return null when the device has no cached location; the else branch
                // handles that with "UNKNOWN".
                Plugin.Geolocator.Abstractions.Position position = await locator.GetLastKnownLocationAsync();
                if (position != null)
                {
                    // Coordinates use double.ToString with the current culture, so the decimal
                    // separator follows the device locale.
                    _sharedStorage.Edit().PutString("UserLocationLatitude", position.Latitude.ToString()).Apply();
                    _sharedStorage.Edit().PutString("UserLocationLongitude", position.Longitude.ToString()).Apply();

                    // Get the PostalCode (ZIP Code) for the devices install location
                    DeviceSpec postalCodeSpec = DeviceSpecsRepository.ReadDeviceSpecByKeyName("InstallPostalCode");
                    // The install postal code is looked up only while no such row exists, so it
                    // reflects the first location that reverse geocoded.
                    if (postalCodeSpec == null)
                    {
                        postalCodeSpec = new DeviceSpec
                        {
                            KeyName = "InstallPostalCode"
                        };

                        Geocoder geoCoder = new Geocoder(this);
                        // Asks the geocoder for at most one address at the stored coordinates.
                        var addresses = await geoCoder.GetFromLocationAsync(position.Latitude, position.Longitude, 1);
                        // An empty result saves nothing, so a later start will try again.
                        if (addresses.Count > 0)
                        {
                            var address = addresses[0];

                            if (address != null)
                            {
                                postalCodeSpec.KeyValue = address.PostalCode;
                                DeviceSpecsRepository.CreateDeviceSpec(postalCodeSpec);
                            }
                        }
                    }
                }

                else
                {
                    _sharedStorage.Edit().PutString("UserLocationLatitude", "UNKNOWN").Apply();
                    _sharedStorage.Edit().PutString("UserLocationLongitude", "UNKNOWN").Apply();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies every DeviceSpecs row into preferences under the row's KeyName, so values such as
        /// DeviceId and InstallPostalCode can be read without querying SQLite.
        /// </summary>
        private async Task UpdateSharedStorage()
        {
            await Task.Run(() => {
                var sharedStorageRecords = DeviceSpecsRepository.QueryDeviceSpecs(@"SELECT Id, KeyName, KeyValue FROM DeviceSpecs");
                foreach (var item in sharedStorageRecords)
                {
                    // Writes overwrite existing preference keys with the same name, so SQLite is
                    // the source whenever a key exists in both.
                    _sharedStorage.Edit().PutString(item.KeyName, item.KeyValue).Apply();
                }
            });
        }
    }
}
