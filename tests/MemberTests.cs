/*
 * Exercises the member side through signed-up members, each in its own Site session. The tests
 * cover the member home and price search, profile editing, a member's own posts, category pages,
 * the cart and bids. Rows are seeded with Site.Sql and found again by Site.Unique names. Several
 * tests add a second member or a logged-out Site to check that pages refuse or ignore other
 * people's ids, and that a posted user_id does not decide whose row is written.
 */
using System;
using Xunit;

namespace Shopping_And_Bidding.Tests
{
    public class MemberTests
    {
        [Fact]
        public void MemberHomeListsPostsNewestFirstAndSearchesByPrice()
        {
            string older = Site.Unique("older"), newer = Site.Unique("newer");
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES (@p0, 'Mobile', '100', 1), (@p1, 'Mobile', '900', 1)", older, newer);
            var member = new Site().SignUp();

            string home = member.Get("User/Index");
            // With 0 as the low end, InRange also requires newer to appear on the page at all,
            // which a bare IndexOf comparison would not.
            Assert.InRange(home.IndexOf(newer), 0, home.IndexOf(older));
            // Price search lists posts priced below the figure: with 500, the post at 100 is
            // listed and the one at 900 is not.
            string found = member.Get("User/Search?searchBy=price&search=500");
            Assert.Contains(older, found);
            Assert.DoesNotContain(newer, found);
        }

        [Fact]
        public void ProfileIsEditedAndSaved()
        {
            var member = new Site().SignUp();

            Assert.Contains("action=\"/User/Save\"", member.Get("User/Edit/" + member.Id));
            // Another member asking for this member's setting page must get an error status.
            Assert.ThrowsAny<AggregateException>(() => new Site().SignUp().Get("User/Setting/" + member.Id));
            // No Uid is posted, yet the settings page read next must show the new DOB and phone
            // number for this member.
            member.Post("User/Save", null, "name", member.Name, "password", "pw", "DOB", "2001-02-03", "phone_no", "5550123");
            string setting = member.Get("User/Setting/" + member.Id);
            Assert.Contains("2001-02-03", setting);
            Assert.Contains("5550123", setting);
        }

        [Fact]
        public void OwnPostsAreAddedShownEditedAndDeleted()
        {
            var member = new Site().SignUp();
            string pictured = Site.Unique("pictured"), plain = Site.Unique("plain");

            // user_id 1 is sent, yet the post must appear in this member's own list.
            member.Post("User/FileUpload", "photo.png", "title", pictured, "Catagory", "Mobile", "price", "100", "user_id", "1", "Datetime", DateTime.Now.ToString());
            // The .txt upload is refused even though user_id is this member's own.
            Assert.Contains("Picture must be an image file", member.Post("User/FileUpload", "notes.txt", "title", plain, "Catagory", "Laptop", "price", "200", "user_id", member.Id));
            Assert.Contains(plain, member.Post("User/SavePost", null, "title", plain, "Catagory", "Laptop", "price", "200", "user_id", "1"));
            Assert.Contains(pictured, member.Get("User/Post"));
            string id = Site.Sql("SELECT PtId FROM Posts WHERE Title = @p0", pictured).ToString();
            string image = Site.Sql("SELECT _Image FROM Posts WHERE PtId = @p0", id).ToString();
            // The stored name must differ from the uploaded photo.png.
            Assert.NotEqual("photo.png", image);
            Assert.Contains("/images/" + image, member.Get("User/ShowPost/" + id));
            // The image path serves back the three bytes that Site.Post uploads, so the string
            // read from it is 3 characters long.
            Assert.Equal(3, member.Get("images/" + image).Length);

            var other = new Site().SignUp();
            // A second member's edit and delete of this post must change nothing: the taken title
            // never shows, and the owner can still rename and open the post.
            other.Post("User/SaveChange", null, "PtId", id, "_Image", image, "Title", "taken" + pictured, "Catagory", "Mobile", "Price", "1");
            other.Delete("User/Post", "User/DeletePost/" + id);
            Assert.DoesNotContain("taken" + pictured, member.Get("User/ShowPost/" + id));
            member.Post("User/SaveChange", null, "PtId", id, "_Image", image, "Title", "renamed" + pictured, "Catagory", "Mobile", "Price", "150");
            Assert.Contains("renamed" + pictured, member.Get("User/ShowPost/" + id));
            // The owner's delete, posted with the token from User/Post, must take the post off
            // that listing.
            Assert.DoesNotContain(pictured, member.Delete("User/Post", "User/DeletePost/" + id));
        }

        [Fact]
        public void CategoryPagesListOnlyTheirCategory()
        {
            string phone = Site.Unique("phone"), coat = Site.Unique("coat");
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES (@p0, 'Mobile', '1', 1), (@p1, 'Fashion', '1', 1)", phone, coat);
            Site.Sql("INSERT INTO Products (Pname, Catagory, Price, user_id, Quantity) VALUES (@p0, 'Mobile', '1', 1, 1), (@p1, 'Fashion', '1', 1, 1)", phone, coat);
            var member = new Site().SignUp();

            // The phone rows must show on both Mobile pages and on no Laptop or Electronics page;
            // the coat rows must show on both Fashion pages and not on the Mobile ones.
            foreach (string page in new[] { "MobilePost", "MobileProduct" })
            {
                string mobile = member.Get("User/" + page);
                Assert.Contains(phone, mobile);
                Assert.DoesNotContain(coat, mobile);
            }
            foreach (string page in new[] { "LaptopPost", "ElectronicsPost", "LaptopProduct", "ElectronicsProduct" })
            {
                Assert.DoesNotContain(phone, member.Get("User/" + page));
            }
            Assert.Contains(coat, member.Get("User/FashionPost"));
            Assert.Contains(coat, member.Get("User/FashionProduct"));
        }

        [Fact]
        public void CartShowsWhatWasAdded()
        {
            var member = new Site().SignUp();
            string item = Site.Unique("item");

            // The cart is filled by a GET with the item in the query string. User_id 1 is sent,
            // yet the item must land in this member's cart.
            member.Get("User/cart?Price=75&Pname=" + item + "&User_id=1");
            Assert.Contains(item, member.Get("User/ShowCart/" + member.Id));
            // Another member asking for this cart id must not see the item, and a logged-out
            // visitor must be told to log in.
            Assert.DoesNotContain(item, new Site().SignUp().Get("User/ShowCart/" + member.Id));
            Assert.Contains("You must Login First", new Site().Get("User/ShowCart/" + member.Id));
        }

        [Fact]
        public void BidIsStored()
        {
            var member = new Site().SignUp();
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES ('bid on me', 'Mobile', '1', 1)");
            string post = Site.Sql("SELECT max(PtId) FROM Posts").ToString();

            // A bid sent without a login must be refused with the login message, even when it
            // names the member's id.
            Assert.Contains("You must Login First", new Site().Post("Bid/BidSave", null, "amount", "123", "user_id", member.Id, "post_id", post));
            member.Post("Bid/BidSave", null, "amount", "321", "user_id", "1", "post_id", post);
            // user_id 1 was posted, yet the Bids row must carry this member's Uid, so the bidder
            // comes from the login and not the form; Amount is a text column, so the scalar equals
            // the string 321.
            Assert.Equal("321", Site.Sql("SELECT Amount FROM Bids WHERE user_id = @p0 AND post_id = @p1", member.Id, post));
        }
    }
}
