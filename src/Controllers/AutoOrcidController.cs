/*
 * Serves four GET lookups under api/AutoOrcid that each fetch one kind of record (review, works,
 * book, conference) for an ORCID id through one AutoOrcid repository. The repository is built from
 * the "DbConnection" connection string. Every action queries the repository first and checks the
 * id afterwards. It returns the lookup result when OrcidId is non-empty and false otherwise.
 */
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class AutoOrcidController : ControllerBase
    {
        private readonly AutoOrcid _repository;

        public AutoOrcidController(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("DbConnection");
            // ASP.NET Core creates a controller per request by default, so each request gets its
            // own repository instance.
            _repository = new AutoOrcid(connectionString);
        }

        [HttpGet("GetAutoReview")]
        public IActionResult GetAutoReviewData(string OrcidId)
        {
            // This call runs even when OrcidId is null or empty, because the check below comes
            // after it.
            var userinfoResult = _repository.GetReviewByOrcid(OrcidId);
            if (!string.IsNullOrEmpty(OrcidId))
            {
                return Ok(userinfoResult);
            }

            // The reply is 200 with body false, not an error status, so callers must read the body
            // to spot a missing id.
            return Ok(false);
        }
        [HttpGet("GetManualScript")]
        public IActionResult GetAutoManualData(string OrcidId)
        {
            var userinfoResult = _repository.GetWorksByOrcid(OrcidId);
            if (!string.IsNullOrEmpty(OrcidId))
            {
                return Ok(userinfoResult);
            }

            return Ok(false);
        }
        [HttpGet("GetBook")]
        public IActionResult GetBookData(string OrcidId)
        {
            var userinfoResult = _repository.GetBookByOrcid(OrcidId);
            if (!string.IsNullOrEmpty(OrcidId))
            {
                return Ok(userinfoResult);
            }

            return Ok(false);
        }
        [HttpGet("GetConference")]
        public IActionResult GetConferenceData(string OrcidId)
        {
            var userinfoResult = _repository.GetConferenceByOrcid(OrcidId);
            if (!string.IsNullOrEmpty(OrcidId))
            {
                return Ok(userinfoResult);
            }

            return Ok(false);
        }

    }
}
