/*
 * Holds one conference-review record for a user, with Id and UserId as integers and
 * DateReviewCompleted as a DateTime.
 */
using System;

namespace Jalronor.PeerReview.Database.Model
{
    public class ConferenceReview
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string OrcidId { get; set; }
        /// <summary>
        /// ConferenceTitle and ConferenceCountry are the only properties annotated as nullable
        /// strings.
        /// </summary>
        public string? ConferenceTitle { get; set; }
        public string? ConferenceCountry { get; set; }
        public DateTime DateReviewCompleted { get; set; }
        public string PaperTitle { get; set; }
        public string ConferenceWebsite { get; set; }
        public string ManuscriptId { get; set; }
        public string ConferenceOrganizerName { get; set; }
        public string ConferenceOrganizerEmail { get; set; }
    }
}
