/*
 * Lookups for user existence and for name or email availability.
 */
using System.Web;

namespace Shopping_And_Bidding.Models
{
    public interface ILoginInterface
    {

        user checkAlreadyExist(user obj);
        user checkUserExist(string name, string password);
        bool IsName(string name);
        bool IsEmail(string email);

    }
}
