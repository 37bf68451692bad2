/*
 * Internal holder of static, process-wide goods and owner selections and an end date.
 */
namespace ReportApp.Models
{
    internal class GoodsModel
    {
        public static int? GoodsId { get; set; }
        public static int? OwnerId { get; set; }
        public static int? SelectedGoods { get; set; }
        public static int? SelectedOwner { get; set; }
        public static string SelectedTillDate { get; set; }
    }
}
