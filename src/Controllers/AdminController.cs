/*
 * Runs the admin area of the site, where users, products and posts are listed, searched, edited,
 * added and deleted through one LINQ to SQL data context. Each action starts with the same session
 * check: it requires a stored user whose role is 1, and otherwise it sets a login message in
 * TempData and redirects to Login. Edits take two steps. A load action fetches a record by id for
 * a view, and a matching save action reloads that record by the posted id, copies selected fields
 * onto it and calls SubmitChanges. Upload actions first write an image under ~/images with a
 * generated name, then insert a row holding that name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Shopping_And_Bidding.Models;

namespace Shopping_And_Bidding.Controllers
{
    public class AdminController : Controller
    {
        /// <summary>
        /// Each controller instance has its own context. Entities fetched through it are
        /// change-tracked, so assigning their properties and then calling SubmitChanges writes the
        /// updates without any explicit attach.
        /// </summary>
        UserDataContext ctx = new UserDataContext();
        public ActionResult Index()
        {
            // Session["user"] is tested first, so Session["role"] is only unboxed when a user is
            // stored. Whenever a user is set, the role must be a boxed int, or the cast throws.
            // Every action repeats this check.
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            return View();
        }

        public ActionResult Search( string searchBy, string search)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }

            // searchBy picks the filter. Any value other than "Category" or "Title", including
            // null, falls through to the price branch. The casing must match exactly, unlike the
            // lowercase keys used by the home search. A null search makes each predicate true, so
            // every post is returned.
            if (searchBy == "Category")
            {
                // Category must equal the search text exactly, so a partial category name returns
                // nothing.
                var posts = ctx.Posts.Where(x => x.Catagory == search || search == null).ToList();
                // Reverse runs in memory after the query, so the list is shown in the opposite
                // order to the one the query returned.
                posts.Reverse();
                return View(posts);
            }
            else if (searchBy == "Title")
            {
                // Title matches by substring. LINQ to SQL translates Contains into a LIKE pattern.
                var posts = ctx.Posts.Where(x => x.Title.Contains(search) || search == null).ToList();
                posts.Reverse();
                return View(posts);
            }
            else
            {
                // Price holds text and is compared for equality with the raw search string. For
                // example, "100" matches a stored "100" but not "100.00" or " 100".
                List<Post> posts = (from s in ctx.Posts where s.Price.Equals(search) || search == null select s).ToList();
                posts.Reverse();
                return View(posts);
            }
        }

        public ActionResult Edit(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // First throws when no user has this Uid, so an unknown id ends in an error rather
            // than a view with a null model.
            user u = ctx.users.First(a => a.Uid == id);
            return View(u);
        }
        public ActionResult Save(user s)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // The stored user is reloaded by the posted Uid, and only name, password, DOB and
            // phone_no are copied. Role and any other column keep their stored values whatever the
            // form sends.
            user u = ctx.users.First(a => a.Uid == s.Uid);
            u.name = s.name;
            u.password = s.password;
            u.DOB = s.DOB;
            u.phone_no = s.phone_no;
            ctx.SubmitChanges();
            // The redirect uses the stored role of the edited user. An admin record returns to the
            // dashboard, and any other role returns to the user list.
            if(u.role == 1)
            {
                return RedirectToAction("Index", "Admin");
            }
            return RedirectToAction("Users", "Admin");
        }
        public ActionResult Setting(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            user u = ctx.users.First(a => a.Uid == id);
            return View(u);
        }

        public ActionResult  Users()
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // Every user except the logged-in admin is listed, matched against the Uid of the user
            // object kept in the session.
            List<user> us = ctx.users.Where(a => a.Uid != ((user)Session["user"]).Uid).ToList();
            return View(us);
        }
        public ActionResult AddUser()
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            return View();
        }
        public ActionResult SaveUser(user u)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // The bound model is inserted unchanged, so its role and every other field come
            // straight from the form.
            ctx.users.InsertOnSubmit(u);
            ctx.SubmitChanges();
            TempData["Message"] = "Added User SuccessFully";
            return RedirectToAction("Users", "Admin");
        }
        /// <summary>
        /// Deletion accepts only POST requests that carry a valid anti-forgery token. First throws
        /// for an unknown id, so nothing is deleted in that case.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteUser(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            user u = ctx.users.First(a => a.Uid == id);
            ctx.users.DeleteOnSubmit(u);
            ctx.SubmitChanges();
            return RedirectToAction("Users", "Admin");
        }

        public ActionResult Product()
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // All products are loaded in query order, without the reversal used by the search
            // results.
            List<Product> p = ctx.Products.ToList();
            return View(p);
        }

        public ActionResult AddProduct(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            return View();
        }

        public ActionResult FileUpload2(HttpPostedFileBase file, Product p)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // When no file is posted, no product is created and the action simply returns to the
            // product list.
            if (file != null)
            {
                // The type is decided only from the file name's extension through MimeMapping. For
                // example, photo.png maps to image/png and passes, while notes.txt maps to
                // text/plain and is rejected with a message.
                if (!MimeMapping.GetMimeMapping(file.FileName).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                {
                    TempData["Message"] = "Picture must be an image file........";
                    return RedirectToAction("Product", "Admin");
                }
                // A GUID in "N" format (32 hex digits, no hyphens) plus the original extension
                // makes the stored name unique, so two uploads called photo.png do not overwrite
                // each other.
                var fileName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
                var path = Server.MapPath("~/images/" + fileName);
                // The file is saved before the insert. If SubmitChanges then fails, the image
                // remains on disk with no row referring to it.
                file.SaveAs(path);


                // A new Product is built instead of inserting p, so only these bound fields and
                // the generated image name reach the database.
                Product product = new Product();
                product.Pname = p.Pname;
                product.Catagory = p.Catagory;
                product._image = fileName;
                product.Price = p.Price;
                product.user_id = p.user_id;
                product.Quantity = p.Quantity;
                ctx.Products.InsertOnSubmit(product);
                ctx.SubmitChanges();
            }

            return RedirectToAction("Product", "Admin");
        }

        public ActionResult Post()
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            List<Post> p = ctx.Posts.ToList();
            return View(p);
        }

        public ActionResult AddPost(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // The id reaches the view through ViewBag, and no model is passed.
            ViewBag.id = id;
            return View();
        }

        //Edit Product

        public ActionResult EditProduct(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            Product p = ctx.Products.First(a => a.Pid == id);
            return View(p);
        }

        public ActionResult SaveProductChanges(Product p)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // This uses the same reload-and-copy pattern as Save. The image name and user_id keep
            // their stored values.
            Product product = ctx.Products.First(a => a.Pid == p.Pid);
            product.Pname = p.Pname;
            product.Catagory = p.Catagory;
            product.Price = p.Price;
            product.Quantity = p.Quantity;
            ctx.SubmitChanges();
            return RedirectToAction("Product", "Admin");
        }


        //Delete Product
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteProduct(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // POST and a valid anti-forgery token are required. First throws for an unknown id, so
            // a stale request fails instead of deleting another row.
            Product p = ctx.Products.First(a => a.Pid == id);
            ctx.Products.DeleteOnSubmit(p);
            ctx.SubmitChanges();
            return RedirectToAction("Product", "Admin");
        }

        public ActionResult ShowProduct(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            Product p = ctx.Products.First(a => a.Pid == id);
            return View(p);
        }

       
        public ActionResult EditPost(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // The post is looked up by PtId, its key. First throws when that id is not stored.
            Post p = ctx.Posts.First(a => a.PtId == id);
            return View(p);
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeletePost(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            Post p = ctx.Posts.First(a => a.PtId == id);
            ctx.Posts.DeleteOnSubmit(p);
            ctx.SubmitChanges();
            return RedirectToAction("Post", "Admin");
        }

        public ActionResult ShowPost(int id)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            Post p = ctx.Posts.First(a => a.PtId == id);
            
            return View(p);
        }

        public ActionResult SaveChange(Post p)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            // Only Title, Catagory and Price are copied, so the image, owner and date keep their
            // stored values.
            Post post = ctx.Posts.First(a => a.PtId == p.PtId);
            post.Title = p.Title;
            post.Catagory = p.Catagory;
            post.Price = p.Price;
           
            ctx.SubmitChanges();
            return RedirectToAction("Post", "Admin");
        }
        public ActionResult SavePost(Post p)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }

            // Unlike FileUpload, the bound model is inserted directly, so its image field holds
            // whatever the binder filled in, if anything.
            ctx.Posts.InsertOnSubmit(p);

            ctx.SubmitChanges();
            TempData["Message"] = "Add Posted SuccessFully";
            return RedirectToAction("Post", "Admin");
        }
        public ActionResult FileUpload(HttpPostedFileBase file, Post p)
        {
            if (Session["user"] == null || (int)Session["role"] != 1)
            {
                TempData["loginMessage"] = "You must Login First with Admin Account";
                return RedirectToAction("Login", "Login");
            }
            if (file != null)
            {
                // This is the same extension-based image check as FileUpload2. A rejection
                // redirects back to the post list.
                if (!MimeMapping.GetMimeMapping(file.FileName).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                {
                    TempData["Message"] = "Picture must be an image file........";
                    return RedirectToAction("Post", "Admin");
                }
                var fileName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
                var path = Server.MapPath("~/images/" + fileName);
                file.SaveAs(path);

                

                Post post = new Post();
                // Title, category and price are read from the raw form keys "title", "Catagory"
                // and "price" rather than from p, so the form must post those keys. Only user_id
                // and Datetime come from the bound model.
                post.Title = Request.Form["title"];
                post.Catagory = Request.Form["Catagory"];
                post._Image = fileName;
                post.Price = Request.Form["price"];
                post.user_id = p.user_id;
                post.Datetime = p.Datetime;
                ctx.Posts.InsertOnSubmit(post);
                ctx.SubmitChanges();
            }
           
            return RedirectToAction("Post", "Admin");
        }

    }
}
