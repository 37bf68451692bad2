/*
 * Carries one row of a dispatch listing per instance, with owner, order, vehicle, goods and weight
 * fields and no logic of its own. Dates are held as strings, so any parsing or formatting happens
 * wherever the values are produced or shown.
 */
namespace ReportApp.Models
{
    public class DispatchKardexViewModel
    {
        public long Row { get; set; }
        public string OwnerCode { get; set; }
        public string OwnerName { get; set; }
        public int DispatchNo { get; set; }
        public string DispatchDate { get; set; }
        public string OrderDate { get; set; }
        public string CreditDate { get; set; }
        public string OrderNo { get; set; }
        public string BelongName { get; set; }
        public string CarDriver { get; set; }
        public string CarNo { get; set; }
        public string ProductDate { get; set; }
        public string BLNO { get; set; }
        public string ExpireDate { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsTypeName { get; set; }
        public string GoodsReceiver { get; set; }
        public string UnitName { get; set; }
        public int Quantity { get; set; }
        public decimal GrossWeight { get; set; }
        public decimal NetWeight { get; set; }
        /// <summary>
        /// Weights appear twice, as decimals in GrossWeight and NetWeight and as strings here, and
        /// nothing in the class keeps the two forms in step.
        /// </summary>
        public string FixedNetWeight { get; set; }
        public string FixedGrossWeight { get; set; }
        public string LocalCode { get; set; }
        public string SendPlace { get; set; }
        /// <summary>
        /// GoodsId is nullable, while OwnerId and UserId are plain ints that read 0 when not
        /// supplied.
        /// </summary>
        public int? GoodsId { get; set; }
        public int OwnerId { get; set; }
        public int UserId { get; set; }
        public string TillDate { get; set; }
        public string FromDate { get; set; }
    }
}
