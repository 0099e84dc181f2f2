/*
 * Company display data, all as strings: announcement and rewards-login texts, registration URL,
 * logo and reward-card file names, and card prefixes.
 */
namespace zalraLin.Models
{
    public class CompanyNew
    {
        public string AnnouncementText { get; set; }
        public string OnlineRegistrationUrl { get; set; }
        public string RewardCardFilename { get; set; }
        public string RewardsLoginText { get; set; }
        public string CardPrefixes { get; set; }
        public string LogoFilename { get; set; }
    }
}
