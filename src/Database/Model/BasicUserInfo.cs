/*
 * Carries the extended profile that UserInfoRepository writes with AddBasicUserInfo and reads with
 * GetBasicUser, looked up by EmailId.
 */
using System.Collections.Generic;

namespace Jalronor.PeerReview.Database.Model
{
    public class BasicUserInfo
    {
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNo { get; set; }
        /// <summary>
        /// GetBasicUser does not fill this from the row, so it stays null on returned objects.
        /// </summary>
        public string EmailId { get; set; }
        public string AccademicDegree { get; set; }
        public string AlternateEmail { get; set; }
        public string Gender { get; set; }
        public int BirthYear { get; set; }
        public string CareerStage { get; set; }
        /// <summary>
        /// Read back as an empty list when the stored column is null.
        /// </summary>
        public List<string> PrimaryResearchTopic { get; set; }
        public string OrcidId { get; set; }
        public string ScopusId { get; set; }
        public string WebOfScienceId { get; set; }
        public string GoogleScholerId { get; set; }
    }
}
