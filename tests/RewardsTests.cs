/*
 * Logs in on the rewards screen with card number and password and checks the points and club
 * counts shown, or the refusal.
 */
using Xunit;

namespace zalraLin.Tests
{
    public class RewardsTests
    {
        /// <summary>
        /// Three commands per login, so after the rewards tap the first login's result is screen 4
        /// and a second login's is screen 7.
        /// </summary>
        const string Login = "type editTextCardNumber {0}\ntype editTextPassword {1}\ntap buttonLogin\n";

        [Fact]
        public void RightLoginShowsTheCardsPointsAndClubs()
        {
            string[] screens = new AppDevice().Run("tap relativelayout_rewards\n" + string.Format(Login, "60120001", "secret1") + string.Format(Login, "60120002", "secret2"));

            Assert.Contains("#textViewRewardsLoginText \"Log in with the number on your card and your password.\"", screens[1]);
            Assert.Contains("#textViewPoints \"1250 points\"\n    ListView #listViewClubs\n      [0] TextView #textViewItem \"Coffee Club: 7\"\n      [1] TextView #textViewItem \"Lunch Club: 3\"", screens[4]);
            Assert.Contains("#textViewPoints \"80 points\"\n    ListView #listViewClubs\n      [0] TextView #textViewItem \"Coffee Club: 1\"", screens[7]);
            // The second card has exactly one club, so the first card's second entry is not still
            // shown.
            Assert.DoesNotContain("[1]", screens[7]);
        }

        [Fact]
        public void WrongPasswordSaysSoAndShowsNoPoints()
        {
            string screen = new AppDevice().Run("tap relativelayout_rewards\n" + string.Format(Login, "60120001", "wrong"))[4];

            Assert.Contains("toast: The card number or password is not valid.", screen);
            // A refused login shows no points text on the screen that follows.
            Assert.DoesNotContain("points\"", screen);
        }
    }
}
