/*
 * Carries one user's account and profile data: login, contact details, flags, dates held as
 * strings, group ids, and signature and stamp images as raw bytes. It has no logic, so its values
 * are exactly what was deserialized or assigned.
 */
using System.Collections.Generic;

namespace ReportApp.Models
{
    public class UserViewModel
    {
        public int UserId { get; set; }
        public int UserLevelId { get; set; }
        public string FullName { get; set; }
        public string LoginName { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public bool Disabled { get; set; }
        public string ExpireDate { get; set; }
        public bool IsAdmin { get; set; }
        public bool Activate { get; set; }
        public string VisiteConfirmeURL { get; set; }
        public bool SendActivationUrl { get; set; }
        /// <summary>
        /// Gender is a nullable byte, so an absent value stays null rather than 0.
        /// </summary>
        public byte? Gender { get; set; }
        public string BirthDate { get; set; }
        public string ImageFile { get; set; }
        public string Description { get; set; }
        public string WebSite { get; set; }
        public string TelegramChatId { get; set; }
        public string LastLoginedDateTime { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Reference-typed members such as this list and the image byte arrays stay null until set.
        /// </summary>
        public List<int> UserGroupIds { get; set; }
        public byte[] SignatureImage { get; set; }
        public byte[] StampImage { get; set; }
        public bool UserForOwner { get; set; }
    }
}
