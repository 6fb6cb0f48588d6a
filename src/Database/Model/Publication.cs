/*
 * Holds a user's reviewer preferences, saved by PublicationRepository.InsertPublication and loaded
 * by GetPublication.
 */
using System.Collections.Generic;

namespace Jalronor.PeerReview.Database.Model
{
    /// <summary>
    /// Reviewer preferences; list fields are stored comma-joined and read back split on commas.
    /// </summary>
    public class Publication
    {
        /// <summary>
        /// GetPublication never assigns this, so a loaded object keeps 0 here.
        /// </summary>
        public int UserInfoID { get; set; }
        public List<string> DOI { get; set; }
        public List<string> Experties { get; set; }
        public int ArticleNo { get; set; }
        public List<string> RejectedPublisher { get; set; }
        public List<string> RejectedJournal { get; set; }
        public List<string> MeshKeyWord { get; set; }
        public bool IsAffiliated { get; set; }
        /// <summary>
        /// GetPublication turns a null column into the string "0" here, not an empty string.
        /// </summary>
        public string ExperienceIn { get; set; }
        public string JournalName { get; set; }
        public string TurnaroundTime { get; set; }
        public string Frequency { get; set; }
        public string Interest { get; set; }
        public bool IsSummaryReceive { get; set; }
        public string ReviewType { get; set; }
        public bool Iscoreviewing { get; set; }
        public string IsReward { get; set; }
    }
}
