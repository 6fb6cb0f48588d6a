/*
 * Adds and reads publications through a PublicationRepository at the bare paths AddPublication and
 * GetPublication, since the class has no route prefix. The repository is created only when
 * "DbConnection" is non-empty.
 */
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    public class PublicationController : Controller
    {
        private readonly PublicationRepository _repository;
        private readonly IConfiguration _configuration;
        private string connectionString = string.Empty;
        public PublicationController(IConfiguration configuration)
        {
            connectionString = configuration.GetConnectionString("DbConnection");
            if (!string.IsNullOrEmpty(connectionString))
            {
                // With an empty or missing connection string, _repository stays null, and the
                // first call on it in any action throws NullReferenceException.
                _repository = new PublicationRepository(connectionString);
            }
        }

        [HttpPost("AddPublication")]
        public IActionResult AddPublication([FromBody] Publication publication)
        {
            var result = _repository.InsertPublication(publication);
            if (result)
            {
                return Ok(true);
            }
            // A false result from the insert returns 400 with false.
            return BadRequest(false);
        }

        [HttpGet("GetPublication")]
        public IActionResult GetPublicationData(int id)
        {
            // The lookup runs before the id check, so an id of 0 is still queried before the 400
            // reply.
            var result = _repository.GetPublication(id);
            if(id==0){
            return BadRequest("please enter valid ID");

            }
            return Ok(result);
        }
    }
}
