/*
 * Card number and password, as strings, for checking a card.
 */
namespace zalraLin.Models
{
    public class ValidateCardRequest
    {
        public string CardNumber { get; set; }
        public string Password { get; set; }
    }
}
