/*
 * Feedback message that the Feedback screen sends, tagged with the company and device ids.
 */
namespace zalraLin.Models
{
    public class Email
    {
        public string CompanyXID { get; set; }
        public string DeviceId { get; set; }
        public string FromAddress { get; set; }
        public string Body { get; set; }
    }
}
