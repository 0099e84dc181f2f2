/*
 * Pairs a promotion's id with a device's id.
 */
namespace zalraLin.Models
{
    public class CouponUsage
    {
        public string PromotionXID { get; set; }
        public string DeviceId { get; set; }
    }
}
