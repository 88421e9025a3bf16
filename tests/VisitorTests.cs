/*
 * Checks what a logged-out visitor can do on the running site. That covers search, the quick
 * sign-up, the auction and info pages, logging in and out by role, full registration with a
 * picture, and the name and email availability checks. Each test seeds rows with Site.Sql under
 * Site.Unique names and reads the database back to confirm what was or was not stored.
 */
using System.IO;
using Xunit;

namespace Shopping_And_Bidding.Tests
{
    public class VisitorTests
    {
        [Fact]
        public void SearchFindsPostsByCategoryTitleAndHighestPrice()
        {
            string cheap = Site.Unique("cheap"), dear = Site.Unique("dear");
            // The third row has an empty Price, so the price search meets a value that is not a
            // number and must still answer without an error status.
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES (@p0, 'Laptop', '450', 1), (@p1, 'Fashion', '550', 1), ('no price', 'Mobile', '', 1)", cheap, dear);
            var site = new Site();

            // Visitor category search matches part of the category and ignores case: LAPT finds
            // Laptop, unlike the admin search.
            Assert.Contains(cheap, site.Get("Home/Search?searchBy=category&search=LAPT"));
            string byTitle = site.Get("Home/Search?searchBy=title&search=" + dear);
            Assert.Contains(dear, byTitle);
            Assert.DoesNotContain(cheap, byTitle);
            // Price search lists posts below the figure: with 500, the post at 450 is found and
            // the one at 550 is not.
            string byPrice = site.Get("Home/Search?searchBy=price&search=500");
            Assert.Contains(cheap, byPrice);
            Assert.DoesNotContain(dear, byPrice);
            // A title search with no search term must still list posts, here including the dear
            // one.
            Assert.Contains(dear, site.Get("Home/Search?searchBy=title"));
        }

        [Fact]
        public void QuickSignUpMakesAMemberWhoCanLogIn()
        {
            var site = new Site();
            string name = Site.Unique("quick");

            Assert.Contains("Registered SuccessFully", site.Post("Home/Addnew", null, "name", name, "password", "pw", "email", name + "@example.org"));
            Assert.Contains("Welcome " + name, site.LogIn(name, "pw"));
        }

        [Fact]
        public void LiveAuctionListsPostsAndInfoPagesOpen()
        {
            string title = Site.Unique("auction");
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES (@p0, 'Mobile', '5', 1)", title);
            var site = new Site();

            Assert.Contains(title, site.Get("Home/LiveAuction"));
            foreach (string page in new[] { "About", "BidForGood", "Contact", "Policy", "Work", "SiteRules" })
            {
                Assert.Contains("<h2>", site.Get("Home/" + page));
            }
        }

        [Fact]
        public void LogInSendsEachRoleToItsHomeAndLogOutEndsIt()
        {
            var member = new Site().SignUp();
            // The session cookie carries the login to the home page. After Logout, the same client
            // asking for the member home is sent to log in.
            Assert.Contains("Welcome " + member.Name, member.Get(""));
            member.Get("Login/Logout");
            Assert.Contains("You must Login First", member.Get("User/Index"));

            var admin = new Site();
            // The admin account's login response and home page both show the Admin heading instead
            // of the member welcome.
            Assert.Contains("<h2>Admin</h2>", admin.LogIn("admin", "admin"));
            Assert.Contains("<h2>Admin</h2>", admin.Get(""));
        }

        [Fact]
        public void RegisterStoresTheUserWithTheirPicture()
        {
            var site = new Site();
            string name = Site.Unique("registered");

            // Login/HomePage takes the full registration form and answers with the login form. The
            // image name stored for the user must exist as a file in the site's images folder.
            Assert.Contains("action=\"/Login/Authenticate\"", site.Post("Login/HomePage", "me.png", "name", name, "email", name + "@example.org", "password", "pw"));
            Assert.True(File.Exists(Site.FileOf("images", (string)Site.Sql("SELECT image FROM users WHERE name = @p0", name))));
            // Posting straight to AddUser must not store the user.
            site.Post("Login/AddUser", "me.png", "name", "direct" + name, "email", "direct" + name, "password", "pw");
            Assert.Null(Site.Sql("SELECT Uid FROM users WHERE name = @p0", "direct" + name));
            Assert.Contains("<h2>Posts</h2>", site.Get(""));
        }

        [Fact]
        public void RegisterRefusesANameInUseAndAFileThatIsNotAnImage()
        {
            var site = new Site();
            string name = Site.Unique("refused");

            // The name admin is taken, so this form is refused whatever the email. A .txt file and
            // no file at all are both refused as not an image, and none of the three attempts may
            // store the new name.
            Assert.Contains("Username or email Already in use", site.Post("Login/HomePage", "me.png", "name", "admin", "email", name + "@example.org", "password", "pw"));
            Assert.Contains("Profile picture must be an image file", site.Post("Login/HomePage", "me.txt", "name", name, "email", name + "@example.org", "password", "pw"));
            Assert.Contains("Profile picture must be an image file", site.Post("Login/HomePage", null, "name", name, "email", name + "@example.org", "password", "pw"));
            Assert.Null(Site.Sql("SELECT Uid FROM users WHERE name = @p0", name));
        }

        [Fact]
        public void NameAndEmailChecksAnswerWhetherTheyAreTaken()
        {
            var site = new Site();

            // userName is posted and CheckEmail is read by GET; both answer the bare text true
            // when the value is taken and false when it is free.
            Assert.Equal("true", site.Post("Login/userName", null, "name", "admin"));
            Assert.Equal("false", site.Post("Login/userName", null, "name", Site.Unique("nobody")));
            Assert.Equal("true", site.Get("Login/CheckEmail?email=admin@localhost"));
            Assert.Equal("false", site.Get("Login/CheckEmail?email=nobody@example.org"));
        }
    }
}
