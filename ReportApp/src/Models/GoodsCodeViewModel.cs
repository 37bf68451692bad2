/*
 * Holds the lowest and highest goods codes as strings.
 */
namespace ReportApp.Models
{
    public class GoodsCodeViewModel
    {
        public string minGoodsCode { get; set; }
        public string maxGoodsCode { get; set; }
    }
}
