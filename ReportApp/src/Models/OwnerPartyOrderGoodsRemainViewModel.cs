/*
 * Carries one row per order line of an owner's remaining goods, with order figures, dispatched
 * figures and remaining figures for quantity, gross weight and net weight. The class computes
 * nothing, so each remaining value holds whatever its producer supplied rather than an
 * order-minus-dispatch result worked out here.
 */
namespace ReportApp.Models
{
    public class OwnerPartyOrderGoodsRemainViewModel
    {
        public long Row { get; set; }
        public string OwnerCode { get; set; }
        public string OwnerName { get; set; }
        public string OrderDate { get; set; }
        public string CreditDate { get; set; }
        public string OrderNo { get; set; }
        public string BelongName { get; set; }
        public int OrderID { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public int OrderQuantity { get; set; }
        public decimal OrderGrossWeight { get; set; }
        public decimal OrderNetWeight { get; set; }
        /// <summary>
        /// The F-prefixed string properties sit beside the decimal weights and are set
        /// independently of them.
        /// </summary>
        public string FOrderGrossWeight { get; set; }
        public string FOrderNetWeight { get; set; }
        public int DispatchQuantity { get; set; }
        public decimal DispatchNetWeight { get; set; }
        public decimal DispatchGrossWeight { get; set; }
        public int QuantityRemain { get; set; }
        public decimal GrossWeightRemain { get; set; }
        public decimal RemainNetWeight { get; set; }
        public string FDispatchNetWeight { get; set; }
        public string FDispatchGrossWeight { get; set; }
        public string FGrossWeightRemain { get; set; }
        public string FRemainNetWeight { get; set; }
        /// <summary>
        /// Dates, including TillDate, are strings; OwnerId and DispatchNo are plain ints that read
        /// 0 when absent.
        /// </summary>
        public string TillDate { get; set; }
        public int OwnerId { get; set; }
        public int DispatchNo { get; set; }
        public string DispatchDate { get; set; }
    }
}
