/*
 * Holds one assignment row as strings only, so CreatedOn and TAT are kept as text without parsing.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class MyAssignment
    {
        public string JobId { get; set; }
        public string Status { get; set; }
        public string Role { get; set; }
        public string AssignTo { get; set; }
        public string Action { get; set; }
        public string CreatedOn { get; set; }
        public string TAT { get; set; }
    }
}
