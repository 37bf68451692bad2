/*
 * Stores owner, goods-range and date-range selections as static properties, so every reader sees
 * the same process-wide values, which are null until assigned.
 */
namespace ReportApp.Models
{
    public class DispatchByDateCondition
    {
        public static int? OwnerId { get; set; }
        public static int? SelectedFromGoods { get; set; }
        public static int? SelectedTillGoods { get; set; }
        public static int? SelectedOwner { get; set; }
        public static string SelectedFromDate { get; set; }
        public static string SelectedTillDate { get; set; }
        public static string FromGoodsCode { get; set; }
        public static string TillGoodsCode { get; set; }
    }
}
