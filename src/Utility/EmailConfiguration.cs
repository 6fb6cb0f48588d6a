/*
 * Exposes email settings from the EmailSettings section of appsettings.json through static
 * properties. The file is loaded once, when the class is first used. It is required and is
 * reloaded when it changes.
 */
using Microsoft.Extensions.Configuration;
namespace Jalronor.PeerReview.Utility
{
    public class EmailConfiguration
    {
        private static readonly IConfiguration _config = new ConfigurationBuilder().AddJsonFile("appsettings.json", false, true).Build();

        public static string PeerReviewPath
        {
            get
            {
               
                // A key missing from the file yields null rather than an exception.
                return _config["EmailSettings:PeerReviewPath"];
            }
        }

        public static string PeerReviewSubmit
        {
            get
            {

                return _config["EmailSettings:PeerReviewSubmit"];
            }
        }

        public static string TemplatePath
        {
            get
            {
                return _config["EmailSettings:TemplatePath"];
            }
        }

        public static string SmtpHost
        {
            get
            {
                return _config["EmailSettings:SmtpHost"];
            }
        }
    }

}
