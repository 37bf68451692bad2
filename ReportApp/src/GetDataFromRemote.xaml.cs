/*
 * Pulls remote data for the cold-storage application and shows its progress on this page. When the
 * button handler runs, it looks up the application whose access class matches the cold-storage
 * group and asks the server to start the pull. It then polls the server's progress value, updating
 * the bar and label, until the value reaches 100 or a non-numeric reply is shown as an error. The
 * button stays disabled during a run, so it cannot start the handler again.
 */
using ReportApp.Class;
using ReportApp.Models.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetDataFromRemote : ContentPage
    {

        public GetDataFromRemote()
        {
            InitializeComponent();
            // The bar and label stay hidden until a run starts.
            Progresss.IsVisible = false;
            lblMsg.IsVisible = false;
        }

        /// <summary>
        /// Maps a 0–100 percentage to the 0–1 range that ProgressBar uses, so 45 becomes 0.45; zero
        /// or negative input gives 0.
        /// </summary>
        private double ConvertProgressValue(double progress)
        {
            if (progress > 0)
            {
                return (progress) / 100;
            }
            return 0;

        }
        private async void GetDataNoew(object sender, EventArgs e)
        {
            lblMsg.Text = "در حال انجام عملیات لطفا صبر کنید  0%";
            btnGetDataNoew.IsEnabled = false;
            Progresss.IsVisible = true;
            lblMsg.IsVisible = true;
            GetDataService service = new GetDataService();

            Progresss.Progress = 0;

            var applications = await new ApplicationService().GetApplicationList();
            // The list is null when the server gives none, and FirstOrDefault returns null when no
            // application matches the cold-storage access class; then the error is shown.
            int? applicationId = applications?.Where(a => a.AccessClass.Trim() == "dss.base.usergroup.coldstorage").FirstOrDefault()?.ApplicationId;
            if (applicationId == null)
            {
                lblMsg.Text = "خطا در انجام عملیات:";
                btnGetDataNoew.IsEnabled = true;
                Progresss.IsVisible = false;
                return;
            }
            // Polling starts once the server has taken the request, so the first poll does not read
            // the last pull's result.
            await service.GetCSDataFromRemot(applicationId.Value);
            var result = "";
            bool failed = false;


            do
            {

                result = await service.GetProgressValue();

                // A non-numeric reply is taken as the server's error text and ends the loop; the
                // failed flag keeps the success message from overwriting it.
                if (Tools.isNumeric(result))
                {
                    Progresss.Progress = ConvertProgressValue(Convert.ToDouble(result));


                }
                else
                {
                    lblMsg.Text = "خطا در انجام عملیات:" + Environment.NewLine +
                        result;
                    failed = true;
                    break;
                }
                lblMsg.Text = "در حال انجام عملیات لطفا صبر کنید  " + result.ToString() + "%";
                // At 100 the wait is one second, so the full bar shows briefly before the loop
                // ends; otherwise polls are three seconds apart.
                if (Convert.ToInt32(result) == 100)
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                }
                else
                {
                    await System.Threading.Tasks.Task.Delay(3000);
                }

            }
            while (Convert.ToInt32(result) != 100);
            if (!failed)
            {
                lblMsg.Text = "عملیات با موفقیت انجام شد";
            }

            // Runs after both success and failure; the label stays visible with the final message.
            btnGetDataNoew.IsEnabled = true;
            Progresss.IsVisible = false;

        }

    }
}
