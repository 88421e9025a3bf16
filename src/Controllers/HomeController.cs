/*
 * Serves the public site: the home post list, a partial-view search, new-user registration and
 * static information pages. A logged-in visitor is routed by the role on the session user, with 1
 * sent to the admin area and 2 to the user area. Any other role clears the session user and shows
 * the posts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Shopping_And_Bidding.Models;
namespace Shopping_And_Bidding.Controllers
{
    public class HomeController : Controller
    {
        UserDataContext ctx = new UserDataContext();
        public ActionResult Index()
        {
            // u is read before the null check but is only dereferenced in the role branches, which
            // run when Session["user"] is set.
            user u = (user)Session["user"];
            if ( Session["user"] == null)
            {
                var posts = ctx.Posts.ToList();
                posts.Reverse();
                return View(posts);
            }
            else if (u.role == 1)
            {
                return RedirectToAction("Index", "Admin");
            }
            else if (u.role == 2)
            {
                return RedirectToAction("Index", "User");
            }
            else
            {
                // Only the user entry is cleared. The posts are shown in query order, unlike the
                // anonymous branch, which reverses them.
                Session["user"] = null;
                var posts = ctx.Posts.ToList();
                return View(posts);
            }
          

        }
        public ActionResult Search(string searchBy, string search)
        {
            if (searchBy == "category")
            {
                // This is a case-insensitive substring match. search ?? "" keeps ToLower off null,
                // and a null search returns every post.
                var posts = ctx.Posts.Where(x => x.Catagory.ToLower().Contains((search ?? "").ToLower()) || search == null).ToList();
                posts.Reverse();
                return PartialView("SearchView", posts);
            }
            else if (searchBy == "title")
            {
                var posts = ctx.Posts.Where(x => x.Title.ToLower().Contains((search ?? "").ToLower()) || search == null).ToList();
                posts.Reverse();
                return PartialView("SearchView", posts);
            }
            else
            {
                List<Post> posts1 = new List<Post>();
                int price;
                try
                {
                    // AsEnumerable runs this filter in memory, where TryParse can be used. Prices
                    // that are not integers are skipped. For example, search "500" keeps "450" and
                    // "500" but drops "600" and "abc". A search that is not a number, or a null
                    // search when any price parses, makes int.Parse throw. The empty catch then
                    // leaves an empty list.
                    posts1 = ctx.Posts.AsEnumerable().Where(x => (int.TryParse(x.Price, out price) && price <= int.Parse(search)) || search == null).ToList();
                    posts1.Reverse();
                }
                catch { }

                return PartialView("SearchView", posts1);
            }



        }

        public ActionResult Addnew(user u)
        {
            // Role 2 is forced whatever the form sent, so self-registered accounts always land in
            // the user area.
            u.role = 2;
            ctx.users.InsertOnSubmit(u);
            ctx.SubmitChanges();
            TempData["Message"] = "Registered SuccessFully";
            return RedirectToAction("Login", "Login");
        }
        public ActionResult About()
        {
            return View();
        }

        public ActionResult BidForGood()
        {
            return View();
        }

        public ActionResult LiveAuction()
        {
            List<Post> p = ctx.Posts.ToList();
            return View(p);
        }
        public ActionResult Contact()
        {
            return View();
        }
        public ActionResult Policy()
        {
            return View();
        }
        public ActionResult Work()
        {
            return View();
        }
        public ActionResult SiteRules()
        {
            return View();
        }
    }
}
