/*
 * Holds the core user row; InsertUserInfo sends it and GetuserInfo fills every property except
 * Email.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class UserInfo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string AccademicDegree { get; set; }
        public string country { get; set; }
    }
}
