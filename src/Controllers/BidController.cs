/*
 * Records a bid by the logged-in user on a post. Because the action returns void, the response
 * carries no view unless the login redirect is issued.
 */
using Shopping_And_Bidding.Models;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;
namespace Shopping_And_Bidding.Controllers
{
    public class BidController : Controller
    {
        UserDataContext ctx = new UserDataContext();

        public void BidSave(int amount, int user_id, int post_id)
        {

            if (Session["user"] == null)
            {
                TempData["loginMessage"] = "You must Login First";
                // Passing false lets the request continue instead of ending it, so the explicit
                // return is what stops the insert.
                Response.Redirect(Url.Action("Login", "Login"), false);
                return;
            }
            Bid b = new Bid();
            b.Amount = amount.ToString();
            // The bidder comes from the session user, not from the user_id argument.
            b.user_id = ((user)Session["user"]).Uid;
            b.post_id = post_id;
            b.dateTime = DateTime.Now;
            ctx.Bids.InsertOnSubmit(b);
            ctx.SubmitChanges();
        }

        }


}
