/*
 * Pairs a promotion id with a device id, both as strings.
 */
namespace zalraLin.Models
{
    public class PromotionUsage
    {
        public string PromotionXID { get; set; }
        public string DeviceId { get; set; }
    }
}
