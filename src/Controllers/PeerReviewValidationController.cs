/*
 * Adds, lists and deletes book, manuscript and conference review records under
 * api/PeerReviewValidation through one PeerReviewValidationRepository built from "DbConnection".
 * Every action answers 200 and reports success or failure only in the body. Reads select records
 * by user id. Deletes select them by text fields such as journal, conference or book title rather
 * than by a numeric key.
 */
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;
using Microsoft.AspNetCore.Mvc;

namespace Jalronor.PeerReview.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PeerReviewValidationController : Controller
    {
        private readonly PeerReviewValidationRepository _repository;
        private readonly IConfiguration _configuration;
        public PeerReviewValidationController(IConfiguration configuration)
        {
            var connectionString = configuration.GetConnectionString("DbConnection");
            _repository = new PeerReviewValidationRepository(connectionString);
        }

        [HttpPost("AddBookReviewInfo")]
        public IActionResult AddBookReviewInfo([FromBody] BookReview bookReview)
        {
            // The book body goes to the repository as bound, with no null check on bookReview.
            var resultBook = _repository.InsertBookReviewInfo(bookReview);
            if (resultBook)
            {
                return Ok(true);
            }
            return Ok(false);
        }
        [HttpPost("AddManuscriptReviewInfo")]
        public IActionResult AddManuscriptReviewInfo([FromBody] ManuscriptReview manuscriptReview)
        {
            var resultManuscript = _repository.InsertManuscriptReviewInfo(manuscriptReview);
            // The manuscript insert reports its outcome as a string. "Duplicate" becomes
            // "Duplicate ManulaScript", "true" stays "true", and any other value, null included,
            // becomes "false". For example, a repository result of "True" matches neither
            // comparison and returns "false".
            if (resultManuscript == "Duplicate")
            {
                return Ok("Duplicate ManulaScript");
            }
            if (resultManuscript == "true")
            {
                return Ok("true");
            }
            return Ok("false");
        }
        [HttpPost("AddConferenceReviewInfo")]
        public IActionResult AddConferenceReviewInfo([FromBody] ConferenceReview conferenceReview)
        {
            // A conference insert returns a bool, so duplicates are not told apart here as they
            // are for manuscripts.
            var resultConference = _repository.InsertConferenceReviewInfo(conferenceReview);
            if (resultConference)
            {
                return Ok(true);
            }
            return Ok(false);
        }

        [HttpGet("GetbookReview")]
        public IActionResult GetbookReview(int UserId)
        {
            // A missing UserId binds to 0 and is passed on without a check.
            var resultBookReview= _repository.GetbookreviewInfo(UserId);
            return Ok(resultBookReview);
        }
        [HttpGet("GetManuscript")]
        public IActionResult GetManuscript(int userId)
        {
            var resultManuScript =_repository.GetManuscriptreviewInfo(userId);
            return Ok(resultManuScript);
        }
        [HttpGet("GetConference")]
        public IActionResult GetConference(int UserId)
        {
            var resultConference = _repository.GetConferencereviewInfo(UserId);
            return Ok(resultConference);
        }

        [HttpDelete("DeleteManulCript")]
        public IActionResult DeleteManuscript(string journal)
        {
            // Records are matched by the journal string, so one call can affect every record whose
            // journal matches, depending on the repository.
            var resultManuscript = _repository.DeleteManuscript(journal);
            if (resultManuscript)
            {
                return Ok(true);
            }
            return Ok(false);
        }

        [HttpDelete("Deleteconfrence")]
        public IActionResult DeleteConference(string ManuaScriptId, string Confrence)
        {
            // Both the manuscript id and the conference name are handed to the repository to pick
            // the conference record.
            var resultConference = _repository.DeleteConference(ManuaScriptId,Confrence);
            if (resultConference)
            {
                return Ok(true);
            }
            return Ok(false);
        }

        [HttpDelete("DeleteBook")]
        public IActionResult DeleteBook(string BooKVolumnTitle)
        {
            // The book record is picked only by its volume title string.
            var resultBook = _repository.DeleteBook(BooKVolumnTitle);
            if (resultBook)
            {
                return Ok(true);
            }
            return Ok(false);
        }
    }
}
