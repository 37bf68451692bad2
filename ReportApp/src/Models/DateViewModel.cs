/*
 * Holds a minimum and maximum date, both kept as strings.
 */
namespace ReportApp.Models
{
    public class DateViewModel
    {
        public string minDate { get; set; }
        public string maxDate { get; set; }
    }
}
