/*
 * Serves GET api/MyAssignment/GetMyAssignmentInfo, which passes JobId and Status from the query
 * straight to MyAssignmentRepository. It returns the result with 200 and checks neither value, so
 * null or empty strings reach the repository.
 */
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class MyAssignmentController : Controller
    {
        private readonly MyAssignmentRepository _repository;
        private readonly IConfiguration _configuration;

        public MyAssignmentController(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("DbConnection");
            _repository = new MyAssignmentRepository(connectionString);
        }

        [HttpGet("GetMyAssignmentInfo")]
        public IActionResult GetMyAssignmentInfo(string JobId, string Status)
        {
            var assignmentInfo = _repository.GetMyAssignment(JobId, Status);
            return Ok(assignmentInfo);
        }
    }
}
