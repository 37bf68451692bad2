/*
 * Pairs a nullable goods id with a goods code and name.
 */
namespace ReportApp.Models
{
    public class GoodsViewModel
    {
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
    }
}
