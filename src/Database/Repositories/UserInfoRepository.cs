/*
 * Stores and loads user profile rows through stored procedures and sends a templated HTML email to
 * a user. Every data method opens and disposes its own SqlConnection from the string passed to the
 * constructor, so no connection or state is shared between calls. Lookups by email return a
 * populated or default object rather than null, and writes either return the procedure's scalar or
 * report success as a bool. SendEmail does not touch the database: it loads an HTML template,
 * inserts the encoded first name, attaches up to two inline images and sends over SMTP, logging
 * failures instead of throwing.
 */
using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using Jalronor.PeerReview.Utility;
using System.Net.Mail;
using System.IO;
using System.Net;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class UserInfoRepository
    {
        private readonly string _connectionString;

        public UserInfoRepository(string connectionString)
        {
            _connectionString = connectionString;
        }
        // Insert User Info Data
        public int InsertUserInfo(UserInfo user)
        {
            // Returns the first column of the first row from InsertUserInfo as an int; no rows
            // makes ExecuteScalar return null, which Convert.ToInt32 turns into 0. There is no try
            // here, so database errors reach the caller, unlike AddBasicUserInfo.
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                using (SqlCommand command = new SqlCommand("InsertUserInfo", connection))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@Title", user.Title);
                    command.Parameters.AddWithValue("@FirstName", user.FirstName);
                    command.Parameters.AddWithValue("@LastName", user.LastName);
                    // The procedure's parameter is @Mobile, while GetuserInfo reads a column named
                    // MobileNo.
                    command.Parameters.AddWithValue("@Mobile", user.MobileNo);
                    command.Parameters.AddWithValue("@Email", user.Email);
                    command.Parameters.AddWithValue("@AccademicDegree", user.AccademicDegree);
                    command.Parameters.AddWithValue("@Country", user.country);
                    // Opened only after all parameters are set; the connection must be open only
                    // when ExecuteScalar runs.
                    connection.Open();
                    object result = command.ExecuteScalar();  
                    return Convert.ToInt32(result);
                }
            }
        }

        // Fetch User Info
        public UserInfo GetuserInfo(string EmailId)
        {
            // The returned object is new even when no row matches, leaving strings null and Id 0;
            // Email is never read from the row, and with several rows the last one wins.
            var user = new UserInfo();
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using(SqlCommand command = new SqlCommand("GetUserInfoDetailsById", connection))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@EmailId", EmailId);
                    var reader = command.ExecuteReader();
                    
                    while (reader.Read())
                    {
                        user.Title = Convert.ToString(reader["Title"] == DBNull.Value ? string.Empty : reader["Title"]);
                        user.FirstName = Convert.ToString(reader["FirstName"] == DBNull.Value ? string.Empty : reader["FirstName"]);
                        user.LastName = Convert.ToString(reader["LastName"] == DBNull.Value ? string.Empty : reader["LastName"]);
                        user.MobileNo = Convert.ToString(reader["MobileNo"] == DBNull.Value ? string.Empty : reader["MobileNo"]);
                        user.country = Convert.ToString(reader["Country"] == DBNull.Value ? string.Empty : reader["Country"]);
                        user.AccademicDegree = Convert.ToString(reader["AccademicDegree"] == DBNull.Value ? string.Empty : reader["AccademicDegree"]);
                        // A null Id reads as 0, the same value a missing row leaves.
                        user.Id = Convert.ToInt32(reader["Id"] == DBNull.Value ? 0 : reader["Id"]);
                    }
                }
            }
            return user;
        }
        //Add Basic Profileinfo
        public bool AddBasicUserInfo(BasicUserInfo info)
        {
            // Returns true when the procedure runs and false if execution throws, logging the
            // message; errors from Open still propagate.
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("spInsertBasicUserInfo", connection))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@Title", info.Title);
                    command.Parameters.AddWithValue("@FirstName", info.FirstName);
                    command.Parameters.AddWithValue("@LastName", info.LastName);
                    command.Parameters.AddWithValue("@MobileNo", info.MobileNo);
                    command.Parameters.AddWithValue("@EmailId", info.EmailId);
                    command.Parameters.AddWithValue("@AccademicDegree", info.AccademicDegree);
                    command.Parameters.AddWithValue("@AlternateEmail", info.AlternateEmail);
                    command.Parameters.AddWithValue("@Gender", info.Gender);
                    // BirthYear is an int, so an unset year is sent as 0.
                    command.Parameters.AddWithValue("@BirthYear", info.BirthYear);
                    command.Parameters.AddWithValue("@CareerStage", info.CareerStage);
                    // Joined only when the list is non-empty and its first entry is non-null;
                    // [null, "x"] sends DBNull, while ["a", null] sends "a," because string.Join
                    // writes null as empty.
                    command.Parameters.AddWithValue("@PrimaryResearchTopic", info.PrimaryResearchTopic != null && info.PrimaryResearchTopic.Any() && info.PrimaryResearchTopic.FirstOrDefault() != null ? string.Join(",", info.PrimaryResearchTopic) : DBNull.Value);
                    command.Parameters.AddWithValue("@OrcidId", info.OrcidId);
                    command.Parameters.AddWithValue("@ScopusId", info.ScopusId);
                    command.Parameters.AddWithValue("@WebOfScienceId", info.WebOfScienceId);
                    command.Parameters.AddWithValue("@GoogleScholerId", info.GoogleScholerId);
                    try
                    {
                        command.ExecuteNonQuery();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        return false;
                    }

                }
            }
        }
        // Get Basic User Info
        public BasicUserInfo GetBasicUser(string EmailId)
        {
            // A default object comes back when no row matches; EmailId is never set from the row,
            // and the last of several rows wins.
            var basicUserInfo = new BasicUserInfo();
            using(SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("spGetBasicUserInfo", connection))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@EmailId", EmailId);
                    var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        basicUserInfo.Title = Convert.ToString(reader["Title"] == DBNull.Value ? string.Empty : reader["Title"]);
                        basicUserInfo.FirstName = Convert.ToString(reader["FirstName"] == DBNull.Value ? string.Empty : reader["FirstName"]);
                        basicUserInfo.LastName = Convert.ToString(reader["LastName"] == DBNull.Value ? string.Empty : reader["LastName"]);
                        basicUserInfo.MobileNo = Convert.ToString(reader["MobileNo"] == DBNull.Value ? string.Empty : reader["MobileNo"]);
                        basicUserInfo.AccademicDegree = Convert.ToString(reader["AccademicDegree"] == DBNull.Value ? string.Empty : reader["AccademicDegree"]);
                        basicUserInfo.AlternateEmail = Convert.ToString(reader["AlternateEmail"] == DBNull.Value ? string.Empty : reader["AlternateEmail"]);
                        basicUserInfo.Gender = Convert.ToString(reader["Gender"] == DBNull.Value ? string.Empty : reader["Gender"]);
                        // Zero stands for a null BirthYear.
                        basicUserInfo.BirthYear = Convert.ToInt32(reader["BirthYear"] == DBNull.Value ? 0 : reader["BirthYear"]);
                        basicUserInfo.CareerStage = Convert.ToString(reader["CareerStage"] == DBNull.Value ? string.Empty : reader["CareerStage"]);
                        // Reverses the comma join in AddBasicUserInfo; an entry that held a comma
                        // comes back split in two.
                        basicUserInfo.PrimaryResearchTopic = reader["PrimaryResearchTopic"] == DBNull.Value ? new List<string>() : reader["PrimaryResearchTopic"].ToString().Split(',').ToList();
                        basicUserInfo.OrcidId = Convert.ToString(reader["OrcidId"] == DBNull.Value ? string.Empty : reader["OrcidId"]);
                        basicUserInfo.ScopusId = Convert.ToString(reader["ScopusId"] == DBNull.Value ? string.Empty : reader["ScopusId"]);
                        basicUserInfo.WebOfScienceId = Convert.ToString(reader["WebOfScienceId"] == DBNull.Value ? string.Empty : reader["WebOfScienceId"]);
                        basicUserInfo.GoogleScholerId = Convert.ToString(reader["GoogleScholerId"] == DBNull.Value ? string.Empty : reader["GoogleScholerId"]);
                    }
                }
                return basicUserInfo;
            }
        }
    
        // Email Sending Functionality
        public void SendEmail(string emailId, string firstName)
        {
            // The sender is fixed; the recipient's display name is the raw first name, while the
            // body uses an HTML-encoded copy.
            var from = new MailAddress("noreply@peerreview.example", "JalroNor Team");
            // MailAddress rejects a null, empty or malformed emailId with an exception, and this
            // runs outside any try, so it reaches the caller.
            var to = new MailAddress(emailId, firstName);
            string filePath = EmailConfiguration.TemplatePath;
            string body;
            try
            {
                // Any read or replace failure logs and returns, so no mail goes out without a
                // body.
                body = System.IO.File.ReadAllText(filePath);
                // Every {{UserName}} is replaced; encoding keeps markup in the name as text, e.g.
                // "A<b>" becomes "A&lt;b&gt;".
                body = body.Replace("{{UserName}}", WebUtility.HtmlEncode(firstName));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Template loading failed: " + ex.Message);
                return;
            }

            // Disposed when the method returns, by the using declaration; the host and the file
            // paths come from EmailConfiguration.
            using var smtp = new SmtpClient
            {
                Host = EmailConfiguration.SmtpHost,
                Port = 587,
                EnableSsl = true,
                UseDefaultCredentials = false,
                Credentials = new NetworkCredential("noreply@peerreview.example", "SMTP_PASSWORD")
            };

            // Body is set here and also used for the HTML alternate view below, which is the part
            // that carries the embedded images.
            var mail = new MailMessage(from, to)
            {
                Subject = "Password Creation Email",
                Body = body,
                IsBodyHtml = true
            };

            using (MailMessage message = mail)
            {
                try
                {
                    message.Body = body;
                    // Built from the same body with text/html and no explicit encoding; images are
                    // linked to this view, not to the message itself.
                    AlternateView altView = AlternateView.CreateAlternateViewFromString(message.Body, null, "text/html");

                    string logoPath = EmailConfiguration.PeerReviewPath;
                    // An empty or unset path skips this image; a path that cannot be opened throws
                    // inside the try, so the mail is not sent.
                    if (!string.IsNullOrEmpty(logoPath))
                    {
                        // The template can show this image by referring to cid:PeerReviewPath, so
                        // the ContentId must match that reference.
                        LinkedResource logoImage = new LinkedResource(logoPath)
                        {
                            ContentId = "PeerReviewPath",
                            ContentType = new System.Net.Mime.ContentType("image/png"),
                            TransferEncoding = System.Net.Mime.TransferEncoding.Base64
                        };
                        altView.LinkedResources.Add(logoImage);
                    }
                    string headerImagePath = EmailConfiguration.PeerReviewSubmit;
                    if (!string.IsNullOrEmpty(headerImagePath))
                    {
                        // Same scheme as the logo, matched by cid:PeerReviewSubmit.
                        LinkedResource headerimage = new LinkedResource(headerImagePath)
                        {
                            ContentId = "PeerReviewSubmit",
                            ContentType = new System.Net.Mime.ContentType("image/png"),
                            TransferEncoding = System.Net.Mime.TransferEncoding.Base64
                        };
                        altView.LinkedResources.Add(headerimage);
                    }
                    // Added after both resources so the view goes out with whichever images were
                    // found.
                    message.AlternateViews.Add(altView);

                    // Sends synchronously, blocking until the server accepts the message or the
                    // call throws.
                    smtp.Send(message);
                    Console.WriteLine("Email sent successfully.");
                }
                catch (Exception ex)
                {
                    // Failure is only logged; the method returns normally, so callers cannot tell
                    // whether the mail was sent.
                    Console.WriteLine("Email sending failed: " + ex.Message);
                }
            }
        }

    }
}
