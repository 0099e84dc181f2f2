/*
 * Name and email that the Settings screen sends to the web API for this device.
 */
namespace zalraLin.Models
{
    public class DeviceUserInfoModel
    {
        public string DeviceId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
    }
}
