/*
 * Holds one journal-manuscript review record, shaped like BookReview but with JournalName and
 * ManuscriptId in place of volume title and ISBN.
 */
using System;

namespace Jalronor.PeerReview.Database.Model
{
    public class ManuscriptReview
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string OrcidId { get; set; }
        public string PublisherName { get; set; }
        public string JournalName { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date is DateTime.MinValue.
        /// </summary>
        public DateTime DateReview { get; set; }
        public string ManuscriptId { get; set; }
        public string EditorialOfficeEmail { get; set; }
        public string HandlingEditorName { get; set; }
        public string HandlingEditorEmail { get; set; }
        public string PublicationDOI { get; set; }
    }
}
