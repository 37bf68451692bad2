/*
 * Links one owner id to a list of user ids, null until assigned.
 */
using System.Collections.Generic;

namespace ReportApp.Models
{
    public class OwnerUserViewModel
    {
        public int OwnerId { get; set; }
        public List<int> UserID { get; set; }
    }
}
