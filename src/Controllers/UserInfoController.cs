/*
 * Manages user profiles under api/UserInfo: full inserts with a welcome-style email, basic-info
 * inserts, and lookups by email address, all through one UserInfoRepository. Insert errors are
 * sorted by searching the exception text for the email uniqueness constraint name.
 */
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class UserInfoController : ControllerBase
    {
        private readonly UserInfoRepository _repository;
        private readonly IConfiguration _configuration;
        public UserInfoController(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("DbConnection");
            _repository = new UserInfoRepository(connectionString);
        }
        [HttpPost("insert")]
        public IActionResult InsertUser([FromBody] UserInfo user)
        {
            var message = "User inserted successfully.";
            if (user == null)
            {
                return BadRequest("User information is required.");
            }
            try
            {
                // The email is sent only after the insert returns an id. If SendEmail throws, the
                // catch below runs even though the user row was already inserted.
                var generateUserID = _repository.InsertUserInfo(user);
               _repository.SendEmail(user.Email,user.FirstName);
                return Ok(new { status = message, userid = generateUserID });
            }
            catch (Exception ex)
            {
                // A duplicate is detected by finding the constraint name UQ_UserInfo_Email
                // anywhere in the full exception text, and it maps to 400. Every other failure
                // maps to 500. Both replies include ex.Message.
                if (ex.ToString().Contains("UNIQUE KEY constraint 'UQ_UserInfo_Email"))
                {
                    return StatusCode(400, new { ErrorType = "Duplicate Eamil Id is not accepted!", ErrorMessage = ex.Message });
                }
                else
                {


                    return StatusCode(500, new { ErrorType = "An error occurred while inserting the user.", ErrorMessage = ex.Message });

                }
            }
        }
        [HttpGet("Get")]
        public IActionResult GetUserById(string EmailId)
        {
            // Only null is rejected, with 200 and a message. An empty string still reaches the
            // repository.
            if(EmailId == null)
            {
                return Ok("Please enter the valid ID");
            }
            var result = _repository.GetuserInfo(EmailId);
            return Ok(result);
        }

        [HttpPost("AddBasicUser")]
        public IActionResult AddBasicuserInfo(BasicUserInfo info)
        {
            var resultUserbasic = _repository.AddBasicUserInfo(info);
            if (resultUserbasic)
            {
                return Ok(true);
            }
            return Ok(false);
        }

        [HttpGet("GetbasucUserInfo")]
        public IActionResult GetBAsicUser (string EmailId)
        {
            // Here a null EmailId gets 400, while GetUserById answers 200 for the same case.
            if (EmailId == null) {
                return BadRequest("Please enter valid email ID");
            }
            var resultGetuser = _repository.GetBasicUser(EmailId);
            return Ok(resultGetuser);
        }
    }

}
