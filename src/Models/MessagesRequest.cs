/*
 * Company id and device id sent when fetching this device's messages.
 */
namespace zalraLin.Models
{
    public class MessagesRequest
    {
        public string CompanyXID { get; set; }
        public string DeviceId { get; set; }
    }
}
