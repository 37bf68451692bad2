/*
 * Declares plain data holders: a numeric search type with its title, and the email, password and
 * remember-me fields of a login.
 */
using ReportApp.Class;

namespace ReportApp.Models
{
    class AccountModel
    {
    }
    public class SearchType
    {
        public int SearchTypeID { get; set; }
        public string SearchTypeTitle { get; set; }
    }


    public class LoginViewModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
    }
}
