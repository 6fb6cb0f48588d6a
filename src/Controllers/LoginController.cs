/*
 * Handles login records under api/Login: adding users, checking credentials, recording login
 * entries and setting passwords, all through one LoginRepository. In each credential action the
 * user name or email binds from the query string, while Password is read from the posted form.
 * Failures return 400 with false, except in ValidateData and InsertPassword, which always answer
 * 200.
 */
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class LoginController : ControllerBase
    {
        private readonly LoginRepository _repository;
        private readonly IConfiguration _configuration;
        public LoginController(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("DbConnection");
            _repository = new LoginRepository(connectionString);
        }

        [HttpPost("Add")]
        public IActionResult AddLoginDetails(InsertUser users)
        {
            var resultLogin = _repository.AddLogin(users);
            if (resultLogin)
            {
                return Ok(true);
            }
            return BadRequest(false);
        }

        [HttpPost("ValidateLogin")]
        public IActionResult ValidateLogin(string Username, [FromForm] string Password)
        {
            var LoginSuccess = _repository.ValidateUserLogin(Username, Password);
            // Login succeeds only when the repository returns exactly "Success" (ordinal,
            // case-sensitive). Any other string gives 400 with false.
            if (LoginSuccess == "Success")
            {
                return Ok(true);
            }
            return BadRequest(false);
        }

        [HttpPost("ValidateData")]
        public IActionResult ValidateData(string EmailId, [FromForm] string Password)
        {
            var response = _repository.ValidateData(EmailId, Password);
            // Whatever the repository returns is passed through unchanged with status 200.
            return Ok(response);
        }
        [HttpPost("InsertLoginEntry")]
        public IActionResult InsertloginEntry(string Username, [FromForm] string Password)
        {
            var resultLogin = _repository.InsertLoginEntry(Username, Password);
            if (resultLogin)
            {
                return Ok(true);
            }
            return BadRequest(false);
        }

        [HttpPost("InsertPasswordUser")]
        public IActionResult InsertPassword (string EmailId, [FromForm] string Password)
        {
            var insert_Result = _repository.InsertPassword(EmailId,Password);
            if (insert_Result)
            {
                return Ok(true);
            }
            // Unlike the other actions here, a failed insert still answers 200, with body false.
            return Ok(false);
        }
    }
}
