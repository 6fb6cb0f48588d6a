/*
 * Inserts and reads institution records through an InstitutionRepository built from
 * "DbConnection". The class has no route prefix, so the actions answer at the bare paths
 * insertInstitution and getInstitution.
 */
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    public class InstitutionController : Controller
    {
        private readonly InstitutionRepository _institutionalRepository;

        public InstitutionController(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("DbConnection");
            _institutionalRepository = new InstitutionRepository(connectionString);
        }
        [HttpPost("insertInstitution")]
        public IActionResult InsertInstitutional([FromBody] Institution institutionDto)
        {
            if (institutionDto == null)
            {
                return BadRequest("institution information is required.");
            }
            try
            {
                var institutionInsert = _institutionalRepository.InsertInstitutional(institutionDto);
                return Ok(institutionInsert);
            }
            catch (Exception e)
            {
                // Any exception from the insert is caught and reported as 200 with false, so
                // callers cannot tell failure causes apart.
                return Ok(false);

            }
        }
        [HttpGet("getInstitution")]
        public IActionResult GetInstitution(int id)
        {
            // The lookup runs before the id check. A missing id query value binds to 0, which then
            // yields 400 with false.
            var institution =_institutionalRepository.GetInstitution(id);
            if (id == 0)
            {
                return BadRequest(false);
            }
            return Ok(institution);
        }
    }
}
