/*
 * Holds summed quantity and weight totals, with decimal sums and separate double fixed-weight
 * values.
 */
namespace ReportApp.Models
{
    public class SummationReportViewModel
    {
        public int sumQuantity { get; set; }
        public decimal sumGrossWeight { get; set; }
        public decimal sumNetWeight { get; set; }
        public double FixedNetWeight { get; set; }
        public double FixedGrossWeight { get; set; }
    }
}
