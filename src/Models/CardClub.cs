/*
 * One club a card belongs to: its name and balance, both as strings.
 */
namespace zalraLin.Models
{
    public class CardClub
    {
        public string ClubName { get; set; }
        public string Balance { get; set; }
    }
}
