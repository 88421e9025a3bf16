/*
 * Checks the basics on a fresh, logged-out Site. The home page must list database posts with the
 * newest first, a wrong password must bring back the login form with its message, and a visitor
 * asking for the member home must be told to log in.
 */
using Xunit;

namespace Shopping_And_Bidding.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void HomePageListsPostsFromTheDatabaseNewestFirst()
        {
            string older = Site.Unique("older"), newer = Site.Unique("newer");
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES (@p0, 'Mobile', '10', 1), (@p1, 'Mobile', '20', 1)", older, newer);

            string page = new Site().Get("");

            Assert.Contains(older, page);
            // Newer is inserted second, so it gets the higher PtId. Neither row has a Datetime.
            Assert.True(page.IndexOf(newer) < page.IndexOf(older));
        }

        [Fact]
        public void WrongPasswordBringsBackLoginWithItsMessage()
        {
            string page = new Site().LogIn("admin", "wrong");

            Assert.Contains("Wrong name or password", page);
            Assert.Contains("action=\"/Login/Authenticate\"", page);
        }

        [Fact]
        public void VisitorAskingForMemberHomeIsSentToLogin()
        {
            Assert.Contains("You must Login First", new Site().Get("User/Index"));
        }
    }
}
