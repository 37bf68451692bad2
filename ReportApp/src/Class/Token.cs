/*
 * Plain data holder carrying an access token string and an error string.
 */
namespace ReportApp.Class
{
    public class Token
    {
        public string access_Token { get; set; }
        public string error { get; set; }
    }
}
