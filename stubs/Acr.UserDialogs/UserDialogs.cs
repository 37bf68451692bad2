// Stand-in for the Acr.UserDialogs package, which no registry serves here: only the loading
// message the app shows and hides. The phone host prints it while it is up.
namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>The loading message that is up, or null when none is.</summary>
        public string Loading { get; private set; }

        public void ShowLoading(string title = null)
        {
            Loading = title ?? "";
        }

        public void HideLoading()
        {
            Loading = null;
        }
    }
}
