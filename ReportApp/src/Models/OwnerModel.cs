/*
 * Declares an internal owner model that holds no members.
 */
namespace ReportApp.Models
{
    internal class OwnerModel
    {
    }
}
