/*
 * Pairs login credentials with an optional UserInfoId, which may be null.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class InsertUser
    {
        public string EmailId { get; set; }
        public string Password { get; set; }
        public int? UserInfoId { get; set; }
    }
}
