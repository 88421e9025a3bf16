/*
 * MVC controller for signed-in users: browsing and searching posts and products, editing the
 * user's profile and own posts, creating posts with an optional image, and a cart. Every action
 * first checks Session["user"]. When it is null, the action stores a message in TempData and
 * redirects to Login/Login. All data goes through one LINQ to SQL context, and writes take effect
 * only at SubmitChanges. Most queries on a single user's data also match the session user's Uid,
 * so one user's rows are kept apart from another's.
 */
using Shopping_And_Bidding.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;

namespace Shopping_And_Bidding.Controllers
{
    public class UserController : Controller
    {

        ILoginInterface repo;
        /// <summary>
        /// MVC creates a controller for each request, so this context and its change tracking last
        /// for one request.
        /// </summary>
        UserDataContext ctx = new UserDataContext();
        /// <summary>
        /// Ninject fills this parameter through the ILoginInterface binding registered at startup.
        /// </summary>
        public UserController(ILoginInterface repository)
        {
            repo = repository;
        }


        public ActionResult Index()
        {

            // A null entry means nobody is signed in. The message in TempData survives the
            // redirect, so the next request can read it.
            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }

            List<Post> p = ctx.Posts.ToList();
            // The query has no sort key, so this only reverses the order in which the rows were
            // read.
            p.Reverse();
            return View(p);
        }
        /// <summary>
        /// searchBy picks the mode: "category" and "title" do case-insensitive substring matches,
        /// and any other value filters by maximum price. Every mode renders the SearchView partial.
        /// </summary>
        public ActionResult Search(string searchBy, string search)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }

            if (searchBy == "category")
            {

                // With search "lap", the category "Laptop" matches. The ?? keeps ToLower off a
                // null value, and search == null lets every row through.
                List<Post> s = ctx.Posts.Where(x => x.Catagory.ToLower().Contains((search ?? "").ToLower()) || search == null).ToList();
                s.Reverse();
                return PartialView("SearchView", s);
            }


            if (searchBy == "title")
            {
                List<Post> s = ctx.Posts.Where(x => x.Title.ToLower().Contains((search ?? "").ToLower()) || search == null).ToList();
                s.Reverse();
                return PartialView("SearchView", s);
            }


            List<Post> p = new List<Post>();
            int price;
            try
            {
                // AsEnumerable moves the filter into memory because int.TryParse cannot be
                // translated to SQL, and Price is a string. For search "500", prices "450" and
                // "500" are kept, "600" is dropped, and "abc" is skipped because TryParse fails. A
                // non-numeric search makes Int32.Parse throw. The empty catch then leaves p as the
                // empty list created above.
                p = ctx.Posts.AsEnumerable().Where(x => (Int32.TryParse(x.Price, out price) && price <= Int32.Parse(search)) || search == null).ToList();
                p.Reverse();
               
            }
            catch
            {
               
            }

            return PartialView("SearchView", p);
        }

        public ActionResult Edit(int id)
        {


            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }
            // The row must match both the requested id and the session user's Uid. If it does not,
            // First throws InvalidOperationException.
            user s = ctx.users.First(a => a.Uid == id && a.Uid == ((user)Session["user"]).Uid);
            return View(s);
        }

        public ActionResult Save(user s)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            user u;
            // The row to update comes from the session Uid, not from the posted s.Uid. Only name,
            // password, DOB and phone_no are copied.
            var uid = ((user)Session["user"]).Uid;
            u = ctx.users.First(a => a.Uid == uid);
            u.name = s.name;
            u.password = s.password;
            u.DOB = s.DOB;
            u.phone_no = s.phone_no;
            ctx.SubmitChanges();
            return RedirectToAction("Index", "User");


        }
        public ActionResult Setting(int id)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // Same rule as Edit: the id must belong to the session user, or First throws.
            user s = ctx.users.First(a => a.Uid == id && a.Uid == ((user)Session["user"]).Uid);
            return View(s);
        }
        public ActionResult Post()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }



            // Lists only the session user's posts and keeps the order in which they were read.
            List<Post> p = ctx.Posts.Where(a => a.user_id == ((user)Session["user"]).Uid).ToList();
            return View(p);
        }


        public ActionResult AddPost(int id)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }

            // The id reaches the view only through ViewBag; this action does not load any data.
            ViewBag.id = id;

            return View();
        }

        public ActionResult EditPost(int id)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // Loads the post only when the session user owns it; otherwise First throws.
            Post s = ctx.Posts.First(a => a.PtId == id && a.user_id == ((user)Session["user"]).Uid);
            return View(s);
        }

        /// <summary>
        /// Accepts only POST requests that carry a valid anti-forgery token.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeletePost(int id)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // Deletes the post only when the session user owns it; DeleteOnSubmit takes effect at
            // SubmitChanges.
            Post s = ctx.Posts.First(a => a.PtId == id && a.user_id == ((user)Session["user"]).Uid);
            ctx.Posts.DeleteOnSubmit(s);
            ctx.SubmitChanges();
            return RedirectToAction("Post", "User");

        }
        public ActionResult ShowPost(int id)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // Looks up the post by id alone, with no owner condition.
            Post s = ctx.Posts.First(a => a.PtId == id);
            return View(s);


        }

        public ActionResult SaveChange(Post p)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // The post is reloaded with an owner check. The four copied fields overwrite the
            // stored ones, while user_id and Datetime keep their stored values.
            Post post = ctx.Posts.First(a => a.PtId == p.PtId && a.user_id == ((user)Session["user"]).Uid);

            post.Title = p.Title;
            post.Catagory = p.Catagory;
            post._Image = p._Image;
            post.Price = p.Price;

            ctx.SubmitChanges();

            return RedirectToAction("Post", "User");
        }

        public ActionResult SavePost(Post p)
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // The owner is always the session user, whatever user_id was bound from the form.
            p.user_id = ((user)Session["user"]).Uid;
            ctx.Posts.InsertOnSubmit(p);
            ctx.SubmitChanges();
            TempData["Message"] = "Add Posted SuccessFully";
            return RedirectToAction("Post", "User");

        }

        public ActionResult MobilePost()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }



            // Loads posts whose category equals this exact literal, then reverses the list as in
            // Index.
            List<Post> p = ctx.Posts.Where(b => b.Catagory == "Mobile").ToList();
            p.Reverse();

            return View(p);



        }
        public ActionResult LaptopPost()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            List<Post> p = ctx.Posts.Where(b => b.Catagory == "Laptop").ToList();

            p.Reverse();

            return View(p);

        }
        public ActionResult ElectronicsPost()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            List<Post> p = ctx.Posts.Where(b => b.Catagory == "Electronic").ToList();
            p.Reverse();

            return View(p);


        }

        public ActionResult FashionPost()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            List<Post> p = ctx.Posts.Where(b => b.Catagory == "Fashion").ToList();
            p.Reverse();

            return View(p);
        }


        public ActionResult MobileProduct()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            // Same pattern as the post listings, but it reads from the Products table.
            List<Product> p = ctx.Products.Where(b => b.Catagory == "Mobile").ToList();

            p.Reverse();

            return View(p);


        }
        public ActionResult LaptopProduct()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }



            List<Product> p = ctx.Products.Where(b => b.Catagory == "Laptop").ToList();

            p.Reverse();

            return View(p);


        }

        public ActionResult ElectronicsProduct(){

            if (Session["user"] == null)
            {
               
                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            List<Product> p = ctx.Products.Where(b => b.Catagory == "Electronic").ToList();

            p.Reverse();

            return View(p);


        }
        public ActionResult FashionProduct()
        {

            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }


            List<Product> p = ctx.Products.Where(b => b.Catagory == "Fashion").ToList();

            p.Reverse();

            return View(p);


        }

        /// <summary>
        /// The cart row stores the name and price strings as received, takes its owner from the
        /// session, and is stamped with the server's local time.
        /// </summary>
        public ActionResult cart(string Price, string Pname, int User_id)
        {


            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }

            cart ct = new cart();
            ct.Pname = Pname;
            ct.Price = Price;
            ct.User_id = ((user)Session["user"]).Uid;
            ct.date = DateTime.Now;
            ctx.carts.InsertOnSubmit(ct);
            ctx.SubmitChanges();
            return RedirectToAction("Index", "User");
        }

        public ActionResult ShowCart(int id)
        {


            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }

            // Unlike Edit, this uses Where: if the id differs from the session Uid, the result is
            // an empty list rather than an exception.
            List<cart> ct = ctx.carts.Where(b => b.User_id == id && b.User_id == ((user)Session["user"]).Uid).ToList();
            return View(ct);
        }


        public ActionResult FileUpload(HttpPostedFileBase file, Post p)
        {
            if (Session["user"] == null)
            {

                TempData["loginMessage"] = "You must Login First";
                return RedirectToAction("Login", "Login");
            }
            // Without a file nothing is saved, and the user is sent to the post list.
            if (file != null)
            {
                // MimeMapping judges the type by the file-name extension only, so "photo.png"
                // passes and "notes.txt" is rejected.
                if (!MimeMapping.GetMimeMapping(file.FileName).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                {
                    TempData["Message"] = "Picture must be an image file........";
                    return RedirectToAction("Post", "User");
                }
                // "N" formats the GUID as 32 hex digits without dashes. The original extension is
                // kept, so "photo.JPG" becomes 32 hex digits plus ".JPG", and the client's file
                // name is never used on disk.
                string pic = Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(file.FileName);

                // The file goes to the site's images folder; the post's _Image stores only the
                // generated name.
                string path = Server.MapPath("~/images/" + pic);
                file.SaveAs(path);
                Post pt = new Post();
                
                // Title, category and price come straight from the raw form fields; of the bound
                // Post, only Datetime is used.
                pt.Title = Request.Form["title"];
                pt.Catagory = Request.Form["Catagory"];
                pt._Image = pic;
                pt.Price = Request.Form["price"];
                pt.user_id = ((user)Session["user"]).Uid;
                pt.Datetime = p.Datetime;
               
                
                ctx.Posts.InsertOnSubmit(pt);
                ctx.SubmitChanges();
            }
            return RedirectToAction("Post", "User");
        }

       

      
    }
}
