/*
 * Registration record that StaticUtilities.UpdateTableDevices fills from locally stored device
 * specs and sends to the web API.
 */
namespace zalraLin.Models
{
    public class Device
    {
        public string CompanyXID { get; set; }
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string RegistrationToken { get; set; }
        public string InstallPostalCode { get; set; }
    }
}
