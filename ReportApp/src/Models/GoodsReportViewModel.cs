/*
 * Carries one row of a goods report, with owner, goods, unit, quantity, weight and date or
 * goods-code range fields. The explicit initializers set the same 0 and null values the properties
 * would have anyway.
 */
namespace ReportApp.Models
{
    public class GoodsReportViewModel
    {
        public long Row { get; set; } = 0;
        public int? OwnerId { get; set; }
        public int? GoodsId { get; set; }
        public string OwnerCode { get; set; } = null;
        public string OwnerName { get; set; } = null;
        public string GoodsCode { get; set; } = null;
        public string GoodsName { get; set; } = null;
        public string UnitName { get; set; } = null;
        public string GoodsTypeName { get; set; } = null;
        public int Quantity { get; set; } = 0;
        public decimal GrossWeight { get; set; } = 0;
        public decimal NetWeight { get; set; } = 0;
        /// <summary>
        /// Unlike the kardex row models, the fixed weights here are doubles, not strings, and sit
        /// beside the decimal GrossWeight and NetWeight.
        /// </summary>
        public double FixedNetWeight { get; set; } = 0;
        public double FixedGrossWeight { get; set; } = 0;
        public int UserId { get; set; } = 0;
        public string TillDate { get; set; } = null;
        public string FromDate { get; set; } = null;
        public string FromGoodsCode { get; set; } = null;
        public string TillGoodsCode { get; set; } = null;
        public string DispatchDate { get; set; } = null;
        public string ReceiptDate { get; set; } = null;
    }
}
