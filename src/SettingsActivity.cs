/*
 * Lets the user edit first name, last name and email. The fields are filled from the local device
 * specs. Save writes them back there, then sends them with the stored device id to the web API.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using zalraLin.Models;
using zalraLin.SqLiteRepositories;
using zalraLin.WebClients;

namespace zalraLin
{
    [Activity(Label = "Settings", Theme = "@style/Theme_Custom.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : Activity
    {
        /// <summary>
        /// Kept as fields because the Save handler reads them after OnCreate has finished.
        /// </summary>
        private EditText _firstNameEditText;
        private EditText _lastNameEditText;
        private EditText _emailEditText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SettingsLayout);

            // Show what was saved the last time
            _firstNameEditText = FindViewById<EditText>(Resource.Id.editTextFirstName);
            // A missing spec shows as an empty field instead of null.
            _firstNameEditText.Text = DeviceSpecsRepository.ReadDeviceSpecByKeyName("FirstName")?.KeyValue ?? "";
            _lastNameEditText = FindViewById<EditText>(Resource.Id.editTextLastName);
            _lastNameEditText.Text = DeviceSpecsRepository.ReadDeviceSpecByKeyName("LastName")?.KeyValue ?? "";
            _emailEditText = FindViewById<EditText>(Resource.Id.editTextEmail);
            _emailEditText.Text = DeviceSpecsRepository.ReadDeviceSpecByKeyName("EmailAddress")?.KeyValue ?? "";

            FindViewById<Button>(Resource.Id.buttonSave).Click += SaveButton_Click;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // The values are saved locally first, on the UI thread, so they persist even when the
            // upload below fails.
            DeviceSpecsRepository.UpSertDeviceSpec("FirstName", _firstNameEditText.Text);
            DeviceSpecsRepository.UpSertDeviceSpec("LastName", _lastNameEditText.Text);
            DeviceSpecsRepository.UpSertDeviceSpec("EmailAddress", _emailEditText.Text);

            var deviceUserInfo = new DeviceUserInfoModel()
            {
                DeviceId = DeviceSpecsRepository.ReadDeviceSpecByKeyName("DeviceId")?.KeyValue,
                FirstName = _firstNameEditText.Text,
                LastName = _lastNameEditText.Text,
                EmailAddress = _emailEditText.Text
            };

            Task.Run(() =>
            {
                // A failed upload makes Wait throw inside the task, so the saved toast appears
                // only after the web API call completes.
                SharedClient.UpdateTableDevicesUserInfo(deviceUserInfo).Wait();
                RunOnUiThread(() => Toast.MakeText(this, "Your settings are saved.", ToastLength.Short).Show());
            });
        }
    }
}
