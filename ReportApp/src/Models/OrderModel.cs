/*
 * Static, process-wide owner and end-date selections; OwnerId reads 0 until set.
 */
namespace ReportApp.Models
{
    internal class OrderModel
    {
        public static int OwnerId { get; set; }
        public static int? SelectedOwner { get; set; }
        public static string SelectedTillDate { get; set; }
    }
}
