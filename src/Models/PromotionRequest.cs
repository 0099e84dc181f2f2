/*
 * Which deals to fetch: the company id and, when set, one place's id or one promotion's id.
 */
namespace zalraLin.Models
{
    public class PromotionRequest
    {
        public string CompanyXID { get; set; }
        public string LocationXID { get; set; }
        public string PromotionXID { get; set; }
    }
}
