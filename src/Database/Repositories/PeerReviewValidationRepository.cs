/*
 * Writes and reads a user's book, manuscript and conference review records through stored
 * procedures, with each method opening and disposing its own connection from the stored connection
 * string. The book and conference inserts bind every model property to a typed parameter and
 * report success as a bool, turning any exception into false. The manuscript insert instead
 * returns a status string read from the procedure's result rows. The three get methods map each
 * result row onto a model, turning NULL text columns into empty strings. The delete methods pass a
 * title, journal name or manuscript id string to their procedure rather than a record Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class PeerReviewValidationRepository
    {
        /// <summary>
        /// Only the string is kept and no connection is shared, so the instance holds no open
        /// resource between calls.
        /// </summary>
        private readonly string _connectionString;

        public PeerReviewValidationRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Returns true once spInsertBookReview runs without an exception and false on any
        /// exception, including a failure to open the connection, because the open sits inside the
        /// try. The number of affected rows is not checked, so a procedure run that changes nothing
        /// still yields true.
        /// </summary>
        public bool InsertBookReviewInfo(BookReview bookReview)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(_connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertBookReview", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add("@Id", SqlDbType.Int).Value = bookReview.Id;
                        cmd.Parameters.Add("@UserId", SqlDbType.Int).Value = bookReview.UserId;
                        cmd.Parameters.Add("@OrcidId", SqlDbType.VarChar).Value = bookReview.OrcidId;
                        cmd.Parameters.Add("@PublisherName", SqlDbType.NVarChar).Value = bookReview.PublisherName;
                        cmd.Parameters.Add("@BooKVolumnTitle", SqlDbType.NVarChar).Value = bookReview.BooKVolumnTitle;
                        // DateReview is bound as NVarChar, so it reaches the procedure as text
                        // rather than as a date-typed value.
                        cmd.Parameters.Add("@DateReview", SqlDbType.NVarChar).Value = bookReview.DateReview;
                        cmd.Parameters.Add("@ISBN", SqlDbType.VarChar).Value = bookReview.ISBN;
                        cmd.Parameters.Add("@EditorialOfficeEmail", SqlDbType.NVarChar).Value = bookReview.EditorialOfficeEmail;
                        cmd.Parameters.Add("@HandlingEditorName", SqlDbType.NVarChar).Value = bookReview.HandlingEditorName;
                        cmd.Parameters.Add("@HandlingEditorEmail", SqlDbType.NVarChar).Value = bookReview.HandlingEditorEmail;
                        cmd.Parameters.Add("@PublicationDOI", SqlDbType.VarChar).Value = bookReview.PublicationDOI;
                        con.Open();
                        cmd.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns one of several strings rather than a bool: "Duplicate" when the procedure
        /// reports a duplicate, "true" when it reports Updated or Inserted, and "false" when no row
        /// comes back or any exception occurs. Rows are scanned in order and the first recognised
        /// entri value returns at once; an unrecognised value is kept, so if only such values
        /// arrive the last one is returned unchanged. Example: rows Other then Inserted give
        /// "true"; a single row Other gives "Other".
        /// </summary>
        public string InsertManuscriptReviewInfo(ManuscriptReview manuscriptReview)
        {
            // Stays "false" when the reader yields no rows at all.
            string result = "false";

            try
            {
                using (SqlConnection con = new SqlConnection(_connectionString))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("spInsertManuscript", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add("@Id", SqlDbType.Int).Value = manuscriptReview.Id;
                        cmd.Parameters.Add("@UserId", SqlDbType.Int).Value = manuscriptReview.UserId;
                        cmd.Parameters.Add("@OrcidId", SqlDbType.VarChar).Value = manuscriptReview.OrcidId;
                        cmd.Parameters.Add("@PublisherName", SqlDbType.NVarChar).Value = manuscriptReview.PublisherName;
                        cmd.Parameters.Add("@JournalName", SqlDbType.NVarChar).Value = manuscriptReview.JournalName;
                        cmd.Parameters.Add("@DateReview", SqlDbType.NVarChar).Value = manuscriptReview.DateReview;
                        cmd.Parameters.Add("@ManuscriptId", SqlDbType.VarChar).Value = manuscriptReview.ManuscriptId;
                        cmd.Parameters.Add("@EditorialOfficeEmail", SqlDbType.NVarChar).Value = manuscriptReview.EditorialOfficeEmail;
                        cmd.Parameters.Add("@HandlingEditorName", SqlDbType.NVarChar).Value = manuscriptReview.HandlingEditorName;
                        cmd.Parameters.Add("@HandlingEditorEmail", SqlDbType.NVarChar).Value = manuscriptReview.HandlingEditorEmail;
                        cmd.Parameters.Add("@PublicationDOI", SqlDbType.VarChar).Value = manuscriptReview.PublicationDOI;
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            // A NULL entri becomes an empty string, which matches neither branch,
                            // so reading moves on to the next row.
                            result = Convert.ToString(dr["entri"] == DBNull.Value ? string.Empty : dr["entri"]);

                            if (result == "Duplicate")
                            {
                                result = "Duplicate";
                                return result;
                            }
                            else if (result == "Updated" || result == "Inserted")
                            {
                                result = "true";
                                return result;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure here, whether opening, executing, reading or a missing entri column,
                // gives the same "false" as an empty result.
                result = "false";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Same contract as the book insert: true after the procedure runs without throwing, false
        /// on any exception, with no row count checked. OrcidId and ManuscriptId are bound as
        /// NVarChar here, while the book and manuscript inserts bind their id text as VarChar, and
        /// DateReviewCompleted goes as text.
        /// </summary>
        public bool InsertConferenceReviewInfo(ConferenceReview conferenceReview)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(_connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("spInsertConferenceReview", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("@Id", SqlDbType.Int).Value = conferenceReview.Id;
                        cmd.Parameters.Add("@UserId", SqlDbType.Int).Value = conferenceReview.UserId;
                        cmd.Parameters.Add("@OrcidId", SqlDbType.NVarChar).Value = conferenceReview.OrcidId;
                        cmd.Parameters.Add("@ConferenceTitle", SqlDbType.NVarChar).Value = conferenceReview.ConferenceTitle;
                        cmd.Parameters.Add("@ConferenceCountry", SqlDbType.NVarChar).Value = conferenceReview.ConferenceCountry;
                        cmd.Parameters.Add("@DateReviewCompleted", SqlDbType.NVarChar).Value = conferenceReview.DateReviewCompleted;
                        cmd.Parameters.Add("@PaperTitle", SqlDbType.NVarChar).Value = conferenceReview.PaperTitle;
                        cmd.Parameters.Add("@ConferenceWebsite", SqlDbType.NVarChar).Value = conferenceReview.ConferenceWebsite;
                        cmd.Parameters.Add("@ManuscriptId", SqlDbType.NVarChar).Value = conferenceReview.ManuscriptId;
                        cmd.Parameters.Add("@ConferenceOrganizerName", SqlDbType.NVarChar).Value = conferenceReview.ConferenceOrganizerName;
                        cmd.Parameters.Add("@ConferenceOrganizerEmail", SqlDbType.NVarChar).Value = conferenceReview.ConferenceOrganizerEmail;



                        con.Open();
                        cmd.ExecuteNonQuery();
                        return true;

                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// Returns one BookReview per row of spGetBookReview for the given user, in the order the
        /// procedure returns them, or an empty list when there are none. UserId is not read back
        /// from the row, so it is left unset on every returned model.
        /// </summary>
        public List<BookReview> GetbookreviewInfo(int UserId)
        {
            List<BookReview> bookReviews = new List<BookReview>();
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetBookReview", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // AddWithValue infers the type from the int argument, so @UserId is sent as an
                    // int.
                    cmd.Parameters.AddWithValue("@UserId", UserId);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        // NULL text columns become empty strings and a NULL Id becomes 0, but a
                        // NULL DateReview hands string.Empty to Convert.ToDateTime, which throws
                        // FormatException and ends the whole read with no partial list returned.
                        bookReviews.Add(new BookReview
                        {
                            Id = Convert.ToInt32(dr["Id"] == DBNull.Value ? 0 : dr["Id"]),
                            OrcidId = Convert.ToString(dr["OrcidId"] == DBNull.Value ? string.Empty : dr["OrcidId"]),
                            PublisherName = Convert.ToString(dr["PublisherName"] == DBNull.Value ? string.Empty : dr["PublisherName"]),
                            BooKVolumnTitle = Convert.ToString(dr["BooKVolumnTitle"] == DBNull.Value ? string.Empty : dr["BooKVolumnTitle"]),
                            DateReview = Convert.ToDateTime(dr["DateReview"] == DBNull.Value ? string.Empty : dr["DateReview"]),
                            ISBN = Convert.ToString(dr["ISBN"] == DBNull.Value ? string.Empty : dr["ISBN"]),
                            EditorialOfficeEmail = Convert.ToString(dr["EditorialOfficeEmail"] == DBNull.Value ? string.Empty : dr["EditorialOfficeEmail"]),
                            HandlingEditorName = Convert.ToString(dr["HandlingEditorName"] == DBNull.Value ? string.Empty : dr["HandlingEditorName"]),
                            HandlingEditorEmail = Convert.ToString(dr["HandlingEditorEmail"] == DBNull.Value ? string.Empty : dr["HandlingEditorEmail"]),
                            PublicationDOI = Convert.ToString(dr["PublicationDOI"] == DBNull.Value ? string.Empty : dr["PublicationDOI"])
                        });
                    }
                }

                return bookReviews;
            }
        }



        /// <summary>
        /// Mirrors the book query over spGetManuscript, with JournalName and ManuscriptId in place
        /// of BooKVolumnTitle and ISBN; UserId again stays unset on the results.
        /// </summary>
        public List<ManuscriptReview> GetManuscriptreviewInfo(int UserId)
        {
            List<ManuscriptReview> manuscriptReviews = new List<ManuscriptReview>();
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetManuscript", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserId", UserId);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        // Same NULL handling as the book list: a NULL DateReview throws.
                        ManuscriptReview manuscriptReview = new ManuscriptReview
                        {
                            Id = Convert.ToInt32(dr["Id"] == DBNull.Value ? 0 : dr["Id"]),
                            OrcidId = Convert.ToString(dr["OrcidId"] == DBNull.Value ? string.Empty : dr["OrcidId"]),
                            PublisherName = Convert.ToString(dr["PublisherName"] == DBNull.Value ? string.Empty : dr["PublisherName"]),
                            JournalName = Convert.ToString(dr["JournalName"] == DBNull.Value ? string.Empty : dr["JournalName"]),
                            DateReview = Convert.ToDateTime(dr["DateReview"] == DBNull.Value ? string.Empty : dr["DateReview"]),
                            ManuscriptId = Convert.ToString(dr["ManuscriptId"] == DBNull.Value ? string.Empty : dr["ManuscriptId"]),
                            EditorialOfficeEmail = Convert.ToString(dr["EditorialOfficeEmail"] == DBNull.Value ? string.Empty : dr["EditorialOfficeEmail"]),
                            HandlingEditorName = Convert.ToString(dr["HandlingEditorName"] == DBNull.Value ? string.Empty : dr["HandlingEditorName"]),
                            HandlingEditorEmail = Convert.ToString(dr["HandlingEditorEmail"] == DBNull.Value ? string.Empty : dr["HandlingEditorEmail"]),
                            PublicationDOI = Convert.ToString(dr["PublicationDOI"] == DBNull.Value ? string.Empty : dr["PublicationDOI"])
                        };
                        manuscriptReviews.Add(manuscriptReview);
                    }
                }

                return manuscriptReviews;
            }
        }



        /// <summary>
        /// Conference counterpart of the two queries above. Here the date column is
        /// DateReviewCompleted, and a NULL there throws in the same way as a NULL DateReview, so
        /// the caller gets an exception instead of a list.
        /// </summary>
        public List<ConferenceReview> GetConferencereviewInfo(int UserId)
        {
            List<ConferenceReview> conferenceReviews = new List<ConferenceReview>();
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetConferenceReview", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserId", UserId);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        ConferenceReview conferenceReview = new ConferenceReview
                        {
                            Id = Convert.ToInt32(dr["Id"] == DBNull.Value ? 0 : dr["Id"]),
                            OrcidId = Convert.ToString(dr["OrcidId"] == DBNull.Value ? string.Empty : dr["OrcidId"]),
                            ConferenceTitle = Convert.ToString(dr["ConferenceTitle"] == DBNull.Value ? string.Empty : dr["ConferenceTitle"]),
                            ConferenceCountry = Convert.ToString(dr["ConferenceCountry"] == DBNull.Value ? string.Empty : dr["ConferenceCountry"]),
                            DateReviewCompleted = Convert.ToDateTime(dr["DateReviewCompleted"] == DBNull.Value ? string.Empty : dr["DateReviewCompleted"]),
                            PaperTitle = Convert.ToString(dr["PaperTitle"] == DBNull.Value ? string.Empty : dr["PaperTitle"]),
                            ConferenceWebsite = Convert.ToString(dr["ConferenceWebsite"] == DBNull.Value ? string.Empty : dr["ConferenceWebsite"]),
                            ManuscriptId = Convert.ToString(dr["ManuscriptId"] == DBNull.Value ? string.Empty : dr["ManuscriptId"]),
                            ConferenceOrganizerName = Convert.ToString(dr["ConferenceOrganizerName"] == DBNull.Value ? string.Empty : dr["ConferenceOrganizerName"]),
                            ConferenceOrganizerEmail = Convert.ToString(dr["ConferenceOrganizerEmail"] == DBNull.Value ? string.Empty : dr["ConferenceOrganizerEmail"])
                        };
                        conferenceReviews.Add(conferenceReview);
                    }
                }
                return conferenceReviews;

            }
        }

        /// <summary>
        /// Returns true when spDeleteManualScriptReview runs without throwing, whatever number of
        /// rows it removes, and false after writing the exception message to the console. Only
        /// execution is guarded: a failure in Open happens before the try and reaches the caller as
        /// an exception.
        /// </summary>
        public bool DeleteManuscript(string journalname)
        {
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spDeleteManualScriptReview", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Only a journal name is passed, with no record Id or user, so which rows go
                    // is up to how the procedure matches that name.
                    cmd.Parameters.AddWithValue("@JournalName", journalname);
                    try
                    {
                        cmd.ExecuteNonQuery();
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
        public bool DeleteConference(string ManuscriptId, string Conference)
        {
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spDeleteConfrence", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@ManualScriptId", ManuscriptId);
                    cmd.Parameters.AddWithValue("@ConferenceTitle", Conference);
                    try
                    {
                        cmd.ExecuteNonQuery();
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
        /// <summary>
        /// Same pattern again, deleting by book or volume title alone; true means the call
        /// completed, not that a matching row existed.
        /// </summary>
        public bool DeleteBook(string BooKVolumnTitle)
        {
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spDeleteBookReview", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@BooKVolumnTitle", BooKVolumnTitle);
                    try
                    {
                        cmd.ExecuteNonQuery();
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
    }
}
