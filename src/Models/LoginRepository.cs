/*
 * Answers user lookups against the users table through one UserDataContext per repository. It
 * finds a user whose name or email clashes with a new one, matches a name and password pair (null
 * when none matches), and tests whether a name or an email is already taken.
 */
using System.Linq;

namespace Shopping_And_Bidding.Models
{
    public class LoginRepository : ILoginInterface
    {
        UserDataContext ctx = new UserDataContext();

        public user checkAlreadyExist(user obj)
        {
            return ctx.users.FirstOrDefault(a => a.name == obj.name || a.email == obj.email);
        }

        public user checkUserExist(string name, string password)
        {
            return ctx.users.FirstOrDefault(a => a.name == name && a.password == password);
        }

        public bool IsName(string name)
        {
            return ctx.users.Any(a => a.name == name);
        }

        public bool IsEmail(string email)
        {
            return ctx.users.Any(a => a.email == email);
        }
    }
}
