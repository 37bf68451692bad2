/*
 * A person's id, code and name, with an optional owner id and disabled flag.
 */
namespace ReportApp.Models
{
    public class OwnerViewModel
    {
        public int PersonId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? OwnerId { get; set; }
        public bool Disabled { get; set; }
    }
}
