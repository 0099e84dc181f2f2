/*
 * One received message, with its viewed and checked flags, its receive time and the id of a
 * promotion it refers to.
 */
namespace zalraLin.Models
{
    public class MessageModel
    {
        public string XID { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public System.DateTime ReceivedDateTime { get; set; }
        public bool Viewed { get; set; }
        public bool Checked { get; set; }
        public string PromotionXID { get; set; }
    }
}
