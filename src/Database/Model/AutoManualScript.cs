/*
 * Holds one manuscript record as plain strings, dates and years included, so nothing here parses
 * or checks their format.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class AutoManualScript
    {
        public string Title { get; set; }
        public string Contributors { get; set; }
        public string Sources { get; set; }
        public string LastModified { get; set; }
        public string AddedDatge { get; set; }
        public string DOI { get; set; }
        public string Types { get; set; }
        public string Years { get; set; }

    }
}
