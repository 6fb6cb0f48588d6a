using Microsoft.AspNetCore.Mvc;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Jalronor.PeerReview.Controllers
{
    /// <summary>
    /// Stores uploads on disk, one folder per numeric user id under BasePath.
    /// </summary>
    public class FileUpload : Controller
    {
        /// <summary>
        /// Upload, listing and download all resolve paths from this root, so changing it moves
        /// where every stored file is read and written.
        /// </summary>
        private const string BasePath = "D:";

        // Method to handle file uploads and save them in the appropriate directory
        [HttpPost("uploadFile")]
        public async Task<ActionResult> UploadAttachedFiles(IFormFile file, int UserID)
        {
            // Create a user-specific folder named after the userId
            string userFolder = Path.Combine(BasePath, UserID.ToString());
            
            try
            {
                // The folder is created before the file is checked, so a rejected upload can still
                // leave an empty user folder.
                if (!Directory.Exists(userFolder))
                {
                    Directory.CreateDirectory(userFolder);
                }

                // Validate if the file is not null and has content
                if (file == null || file.Length == 0)
                {
                    return BadRequest("File is null or empty.");
                }

                // File size validation (max 20MB)
                if (file.Length > 20 * 1024 * 1024)
                {
                    // The limit is 20 × 1024 × 1024 = 20,971,520 bytes; a file of exactly that
                    // size is accepted.
                    return BadRequest("File size exceeds the 20 MB limit.");
                }

                // Use only the name part of the client-supplied file name
                string fileName = Path.GetFileName(file.FileName);
                // GetFileName drops directory parts but can still leave a blank name or a dot
                // entry that points at the folder or its parent.
                if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
                {
                    return BadRequest("Invalid file name.");
                }

                // Combine the file path
                string filePath = Path.Combine(userFolder, fileName);

                // Make sure the file lands directly in the user folder
                string fullFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(userFolder));
                string fullFilePath = Path.GetFullPath(filePath);
                // After full resolution the file's parent must equal the user folder, compared
                // case-insensitively, e.g. "D:\42"; names the check above let through are rejected
                // here.
                if (!string.Equals(Path.GetDirectoryName(fullFilePath), fullFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return BadRequest("Invalid file name.");
                }

                // Save the file to the server
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    // FileMode.Create overwrites an existing file of the same name.
                    await file.CopyToAsync(stream);
                }

                return Ok("File uploaded successfully.");
            }
            catch (UnauthorizedAccessException ex)
            {
                // Permission failures map to 403; any other exception becomes 400 carrying its
                // message.
                return StatusCode(403, "Access denied. Ensure the application has write permissions to the directory.");
            }
            catch (Exception ex)
            {
                return BadRequest("An error occurred: " + ex.Message);
            }
        }

        // Method to list all files within the user's folder
        [HttpGet("listFiles")]
        public IActionResult ListUserFiles(int userId)
        {
            // Define the user-specific directory path
            string userFolder = Path.Combine(BasePath, userId.ToString());

            // Check if the user directory exists
            if (!Directory.Exists(userFolder))
            {
                return NotFound("User folder not found.");
            }

            // Get all file names in the user's folder with URLs
            var fileList = Directory.GetFiles(userFolder)
                                     .Select(f => new
                                     {
                                         FileName = Path.GetFileName(f),
                                         Url = $"getFile?userId={userId}&fileName={Uri.EscapeDataString(Path.GetFileName(f))}"
                                     })
                                     .ToList(); // Return list of files with URLs

            // Each Url is relative and escapes the name, so spaces or '&' survive as the getFile
            // query value.
            return Ok(fileList); // Return the list of file information as an HTTP response
        }

        // Method to return one file from the user's folder (the Url that listFiles hands out)
        [HttpGet("getFile")]
        public IActionResult GetUserFile(int userId, string fileName)
        {
            // Use only the name part, so the file comes from the user's folder
            string filePath = Path.GetFullPath(Path.Combine(BasePath, userId.ToString(), Path.GetFileName(fileName ?? string.Empty)));

            // The name is cut down as on upload; a null name becomes empty and resolves to the
            // folder itself, which File.Exists reports as absent.
            if (!System.IO.File.Exists(filePath))
            {
                return NotFound("File not found.");
            }

            // Always sent as a generic binary download named after the stored file.
            return PhysicalFile(filePath, "application/octet-stream", Path.GetFileName(filePath));
        }
    }
}
