/*
 * Drives the running site as the admin account (name and password admin) and checks the admin
 * pages end to end. Those pages cover searching posts and adding, editing and deleting users,
 * products and posts. Each test logs in through its own Site, so its cookies carry that session.
 * Tests seed or read rows straight from the SQLite file and name what they create with
 * Site.Unique, so runs do not collide. Deletes go through Site.Delete, which first loads the
 * listing page for its anti-forgery token.
 */
using System;
using Xunit;

namespace Shopping_And_Bidding.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// Each call opens a fresh cookie session and logs in. The login response is not checked
        /// here, so a failed login shows up only in later asserts.
        /// </summary>
        static Site Admin()
        {
            var admin = new Site();
            admin.LogIn("admin", "admin");
            return admin;
        }

        [Fact]
        public void AdminHomeAndPostSearchByCategoryTitleAndPrice()
        {
            string title = Site.Unique("searched");
            // The row goes straight into the database with no Datetime or image, and the admin
            // search must still find it.
            Site.Sql("INSERT INTO Posts (Title, Catagory, Price, user_id) VALUES (@p0, 'Laptop', '777', 1)", title);
            var admin = Admin();

            Assert.Contains("action=\"/Admin/Search\"", admin.Get("Admin/Index"));
            Assert.Contains(title, admin.Get("Admin/Search?searchBy=Category&search=Laptop"));
            // Admin category search must match the whole word: Laptop finds the post, but Lap does
            // not.
            Assert.DoesNotContain(title, admin.Get("Admin/Search?searchBy=Category&search=Lap"));
            // Title search matches part of a title: the name without its first two letters still
            // finds it, e.g. searched1a2b3c4d is found by arched1a2b3c4d.
            Assert.Contains(title, admin.Get("Admin/Search?searchBy=Title&search=" + title.Substring(2)));
            Assert.Contains(title, admin.Get("Admin/Search?searchBy=Price&search=777"));
        }

        [Fact]
        public void UsersAreAddedEditedAndDeleted()
        {
            var admin = Admin();
            string name = Site.Unique("added");

            Assert.Contains(name, admin.Post("Admin/SaveUser", null, "name", name, "password", "pw", "email", name + "@example.org", "role", "2"));
            string id = Site.Sql("SELECT Uid FROM users WHERE name = @p0", name).ToString();
            Assert.Contains(name, admin.Get("Admin/Edit/" + id));
            Assert.Contains("renamed" + name, admin.Post("Admin/Save", null, "Uid", id, "name", "renamed" + name, "password", "pw"));
            // A plain GET on DeleteUser must fail with an error status, so deleting needs the POST
            // with the token.
            Assert.ThrowsAny<AggregateException>(() => admin.Get("Admin/DeleteUser/" + id));
            Assert.DoesNotContain(name, admin.Delete("Admin/Users", "Admin/DeleteUser/" + id));
            // Uid 1 is expected to be the admin account, and its setting page must show admin as
            // the heading.
            Assert.Contains("<h2>admin</h2>", admin.Get("Admin/Setting/1"));
        }

        [Fact]
        public void ProductsAreAddedWithAPictureShownEditedAndDeleted()
        {
            var admin = Admin();
            string name = Site.Unique("product");

            // The .png and .txt posts send the same three bytes, so only the file name's extension
            // differs: the first must create the product and the second must be refused.
            Assert.Contains(name, admin.Post("Admin/FileUpload2", name + ".png", "Pname", name, "Catagory", "Mobile", "Price", "40", "user_id", "1", "Quantity", "3"));
            Assert.Contains("Picture must be an image file", admin.Post("Admin/FileUpload2", name + ".txt", "Pname", "text" + name, "Catagory", "Mobile", "Price", "40", "user_id", "1", "Quantity", "3"));
            // The refused product must not have been stored.
            Assert.DoesNotContain("text" + name, admin.Get("Admin/Product"));
            string id = Site.Sql("SELECT Pid FROM Products WHERE Pname = @p0", name).ToString();
            // The page must show the stored _image name, read back from the row, under /images/.
            Assert.Contains("/images/" + Site.Sql("SELECT _image FROM Products WHERE Pid = @p0", id), admin.Get("Admin/ShowProduct/" + id));
            Assert.Contains(name, admin.Get("Admin/EditProduct/" + id));
            Assert.Contains("renamed" + name, admin.Post("Admin/SaveProductChanges", null, "Pid", id, "Pname", "renamed" + name, "Catagory", "Mobile", "Price", "45", "Quantity", "2"));
            Assert.DoesNotContain(name, admin.Delete("Admin/Product", "Admin/DeleteProduct/" + id));
        }

        [Fact]
        public void PostsAreAddedShownEditedAndDeleted()
        {
            var admin = Admin();
            string pictured = Site.Unique("adminpictured"), plain = Site.Unique("adminplain");

            Assert.Contains("action=\"/Admin/FileUpload\"", admin.Get("Admin/AddPost/1"));
            // FileUpload adds a post with a picture and SavePost adds one without; both must
            // answer with a page listing the new title.
            Assert.Contains(pictured, admin.Post("Admin/FileUpload", pictured + ".png", "title", pictured, "Catagory", "Mobile", "price", "10", "user_id", "1"));
            Assert.Contains(plain, admin.Post("Admin/SavePost", null, "title", plain, "Catagory", "Mobile", "price", "10", "user_id", "1"));
            string id = Site.Sql("SELECT PtId FROM Posts WHERE Title = @p0", pictured).ToString();
            Assert.Contains("/images/" + Site.Sql("SELECT _Image FROM Posts WHERE PtId = @p0", id), admin.Get("Admin/ShowPost/" + id));
            Assert.Contains(pictured, admin.Get("Admin/EditPost/" + id));
            Assert.Contains("renamed" + pictured, admin.Post("Admin/SaveChange", null, "PtId", id, "Title", "renamed" + pictured, "Catagory", "Mobile", "Price", "12"));
            Assert.DoesNotContain(pictured, admin.Delete("Admin/Post", "Admin/DeletePost/" + id));
        }

        [Fact]
        public void MemberIsSentAwayFromAdminPages()
        {
            var member = new Site().SignUp();

            // A member's session must be turned away from admin pages with the admin-login
            // message.
            Assert.Contains("You must Login First with Admin Account", member.Get("Admin/Users"));
        }
    }
}
