/*
 * Holds one review record as string properties; CompletionDate is text, not a parsed date.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class AutoPeerReview
    {
        public string ReviewType { get; set; }
        public string Sources { get; set; }
        public string Org { get; set; }
        public string ReviewId { get; set; }
        public string CompletionDate { get; set; }
    }
}
