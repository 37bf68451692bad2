/*
 * Carries one row of a receipt listing with no logic: receipt number and date, vehicle, production
 * and expiry data, goods, quantity and weights. Date fields are strings, left to whatever fills or
 * displays them.
 */
namespace ReportApp.Models
{
    public class ReceipKardexViewModel
    {
        public long Row { get; set; }
        public string OwnerCode { get; set; }
        public string OwnerName { get; set; }
        public int ReceiptNo { get; set; }
        public string ReceiptDate { get; set; }
        public string CarNo { get; set; }
        public string CarDriver { get; set; }
        public string ProductDate { get; set; }
        public string BLNO { get; set; }
        public string ExpireDate { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsTypeName { get; set; }
        public string UnitName { get; set; }
        public int Quantity { get; set; }
        public decimal GrossWeight { get; set; }
        public decimal NetWeight { get; set; }
        /// <summary>
        /// String weight forms, held separately from the decimal GrossWeight and NetWeight.
        /// </summary>
        public string FixedNetWeight { get; set; }
        public string FixedGrossWeight { get; set; }
        public string LocalCode { get; set; }
        public string SendPlace { get; set; }
        /// <summary>
        /// Only GoodsId is nullable; OwnerId and UserId read 0 when unset.
        /// </summary>
        public int? GoodsId { get; set; }
        public int OwnerId { get; set; }
        public int UserId { get; set; }
        public string TillDate { get; set; }
        public string FromDate { get; set; }
    }
}
