/*
 * Card login reply, all strings. The Rewards screen treats a CardID of "0" as invalid and points
 * of "-1" as unavailable.
 */
namespace zalraLin.Models
{
    public class ValidateCardResponse
    {
        public string CardID { get; set; }
        public string CardNumber { get; set; }
        public string CurrentPoints { get; set; }
    }
}
