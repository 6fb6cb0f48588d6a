/*
 * Groups five user contact fields as strings; no validation logic lives in the class itself.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class DataValidation
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string AccademicDegree { get; set; }
    }
}
