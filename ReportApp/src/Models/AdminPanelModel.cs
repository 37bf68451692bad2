/*
 * Holds one application record as plain properties: its id, name, access class and disabled flag,
 * company title and token, API address and port, and a user's id and full name.
 */
using System;

namespace ReportApp.Models
{
    class AdminPanelModel
    {
    }
    public class ApplicationViewModel
    {
        public int ApplicationId { get; set; }
        public string Name { get; set; }
        public string AccessClass { get; set; }
        public bool Disabled { get; set; }
        public string CompanyTitle { get; set; }
        public string ApiUrl { get; set; }
        public int ApiPortNumber { get; set; }
        public string CompanyToken { get; set; }
        public int UserId { get; set; }
        public string FullName { get; set; }
    }

}
