/*
 * Handles sign-in, registration and sign-out against the users table of a UserDataContext.
 * Authenticate matches name and password, stores the user and role in session, and sends role 2 to
 * the User area and role 1 to the Admin area; any other result goes back to Login with
 * Authenticated set to false. The Register form posts to HomePage, which forces role 0, rejects a
 * taken name or email and hands off to AddUser to save a required image and insert the row.
 * userName and CheckEmail answer JSON lookups on whether a name or email already exists.
 */
using Ninject;
using Shopping_And_Bidding.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Shopping_And_Bidding.Controllers
{
    public class LoginController : Controller
    {
        // GET: Login
        ILoginInterface log;
        public ActionResult Login()
        {
            // These TempData entries are filled by other actions, such as Authenticate setting
            // Authenticated, and are consumed once read here.
            ViewBag.login = TempData["loginMessage"];
            ViewBag.validated = TempData["Authenticated"];
            ViewBag.Message = TempData["Message"];
            return View();
        }
        public ActionResult Authenticate(string name, string password)
        {
            // Loads every user into memory and checks each one; the first user matching name and
            // password with role 1 or 2 wins.
            foreach (var u in ctx.users.ToList())
            {
                if (u.name == name && u.password == password && u.role == 2)
                {
                    Session["user"] = u;
                    Session["role"] = u.role;
                    return RedirectToAction("Index", "User");
                }

                if (u.name == name && u.password == password && u.role == 1)
                {
                    Session["user"] = u;
                    Session["role"] = u.role;
                    return RedirectToAction("Index", "Admin");
                }



            }


            // Also reached with correct credentials when the role is neither 1 nor 2, such as the
            // role 0 given at registration.
            TempData["Authenticated"] = false;
            return RedirectToAction("Login");
        }
        [HttpPost]
        public JsonResult userName(String name)
        {
            bool detail;
            // First throws when no user has this name, so the catch turns "not found" into false;
            // true means the name is taken.
            try
            {
                ctx.users.First(a => a.name == name);
                detail = true;
            }
            catch
            {
                detail = false;
            }
            return Json(detail, JsonRequestBehavior.AllowGet);

        }
        public JsonResult CheckEmail(string email)
        {
            var user = ctx.users.FirstOrDefault(a => a.email == email);
            if (user != null)
            {
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(false, JsonRequestBehavior.AllowGet);
            }


        }
        /// <summary>
        /// One data context per controller instance, shared by every action in the request.
        /// </summary>
        UserDataContext ctx = new UserDataContext();
        public ActionResult Register()
        {
            
            return View();

        }

        public ActionResult HomePage(HttpPostedFileBase file, user objt)
        {
            if (ModelState.IsValid)
            {
                
                // The role is set here whatever was posted, so a new account fails Authenticate
                // until its role is changed.
                objt.role = 0;
                if (ctx.users.FirstOrDefault(x => x.email == objt.email || x.name == objt.name) != null)
                {
                    ViewBag.print = "Username or email Already in use........";
                    return View("Register");
                }
                else
                {
                    return AddUser(file, objt);
                }

            }
            else
            {

                return View("Register");
            }
        }
        [NonAction]
        public ActionResult AddUser(HttpPostedFileBase file, user objt)
        {
            try
            {

                // Finding a user returns the error, while First throwing on no match lets the
                // catch block do the insert.
                ctx.users.First(a => a.email == objt.email || a.name == objt.name);
                ViewBag.print = "Username or email Already in use........";
                return View("Register");

            }
            catch
            {
                if (file != null)
                {
                    string originalName = System.IO.Path.GetFileName(file.FileName);
                    // The type comes only from the file name's extension, e.g. "me.png" maps to
                    // image/png and passes.
                    if (!MimeMapping.GetMimeMapping(originalName).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    {
                        ViewBag.print = "Profile picture must be an image file........";
                        return View("Register");
                    }
                    // Builds a name from 32 hex digits plus the original extension, so two uploads
                    // never share a file name.
                    string pic = Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(originalName);
                    string path = Server.MapPath("~/images/" + pic);

                    // The file is written before the insert, so a failing SubmitChanges leaves the
                    // image on disk.
                    file.SaveAs(path);
                    user u = new user();
                    u.name = objt.name;
                    u.password = objt.password;
                    u.email = objt.email;
                    u.role = objt.role;
                    u.DOB = objt.DOB;
                    u.phone_no = objt.phone_no;
                    u.image = pic;
                    ctx.users.InsertOnSubmit(u);
                    ctx.SubmitChanges();
                }
                else
                {
                    // A picture is required; the same message is shown when none is posted.
                    ViewBag.print = "Profile picture must be an image file........";
                    return View("Register");
                }
                return RedirectToAction("Login", "Login");


            }
        }
        public ActionResult Logout()
        {
            // Only the user entry is cleared here; Session["role"] is left as it was.
            Session["user"] = null;
            return RedirectToAction("Index", "Home");
        }
    }
}
