/*
 * Stores goods, owner and date-range selections as static, process-wide values; OwnerId is a plain
 * int, so it reads 0 until set.
 */
namespace ReportApp.Models
{
    public class DispatchKardexCondition
    {
        public static int? GoodsId { get; set; }
        public static int OwnerId { get; set; }
        public static int? SelectedGoods { get; set; }
        public static int? SelectedOwner { get; set; }
        public static string SelectedFromDate { get; set; }
        public static string SelectedTillDate { get; set; }
    }
}
