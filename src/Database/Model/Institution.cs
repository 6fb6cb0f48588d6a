/*
 * Holds one user's department and institution address, tied to a user by UseInfoId, plus an
 * IscheckBox flag.
 */
namespace Jalronor.PeerReview.Database.Model
{
    public class Institution
    {
        public int UseInfoId { get; set; }
        public string DepartmentName { get; set; }
        public string InstitutionName { get; set; }
        public string Address { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public bool IscheckBox { get; set; }
    }
}
