/*
 * Loads an ORCID holder's records from SQL Server stored procedures into lists of model objects.
 * Each of the four public methods opens its own connection from the stored connection string,
 * calls one procedure with the identifier as @OrcidId, and maps every returned row to a new
 * object. Three methods call different procedures but map the same eight columns into
 * AutoManualScript, so those procedures must return matching column names. The fourth maps five
 * columns into AutoPeerReview. No state is shared between calls beyond the connection string, so
 * the methods can be called in any order.
 */
using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Jalronor.PeerReview.Database.Repositories
{
    /// <summary>
    /// Holds only the connection string and opens and disposes a fresh connection on each call, so
    /// one instance can serve repeated calls.
    /// </summary>
    public class AutoOrcid
    {
        private readonly string _connectionString;
        /// <summary>
        /// The string is stored without checks, so a null or malformed value only fails when a
        /// method opens its connection.
        /// </summary>
        public AutoOrcid(string connectionString)
        {
            _connectionString = connectionString;
        }
        /// <summary>
        /// Returns one AutoManualScript per row from spGetWorks, or an empty list, never null, when
        /// the identifier matches nothing. Connection and procedure errors are not caught and reach
        /// the caller.
        /// </summary>
        public List<AutoManualScript> GetWorksByOrcid(string orcid)
        {
            List<AutoManualScript> list = new List<AutoManualScript>();

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetWorks", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The identifier travels as a parameter value, so it is never spliced into the
                    // SQL text.
                    cmd.Parameters.AddWithValue("@OrcidId", orcid);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each column is tested against DBNull so that SQL NULL becomes a C#
                            // null rather than an empty string. Non-null values, whatever their
                            // SQL type, become text through ToString. The reader indexer throws if
                            // a named column such as Typess or AddedDatge is absent from the
                            // result, so these names must match the procedure's output exactly.
                            list.Add(new AutoManualScript
                            {
                                Title = reader["Title"] == DBNull.Value ? null : reader["Title"].ToString(),
                                Contributors = reader["Contributors"] == DBNull.Value ? null : reader["Contributors"].ToString(),
                                Sources = reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString(),
                                LastModified = reader["LastModified"] == DBNull.Value ? null : reader["LastModified"].ToString(),
                                AddedDatge = reader["AddedDatge"] == DBNull.Value ? null : reader["AddedDatge"].ToString(),
                                DOI = reader["DOI"] == DBNull.Value ? null : reader["DOI"].ToString(),
                                Types = reader["Typess"] == DBNull.Value ? null : reader["Typess"].ToString(),
                                Years = reader["Years"] == DBNull.Value ? null : reader["Years"].ToString(),

                            });

                        }
                    }

                    // Returning inside the using blocks still disposes the command and the
                    // connection, so the connection is closed before the caller gets the list.
                    return list;
                }
            }
        }
        /// <summary>
        /// Follows the same flow as the works lookup but against spGetReview, mapping five columns
        /// into AutoPeerReview. Every field stays a string, including CompletionDate, whose text
        /// takes whatever form ToString gives for its column type.
        /// </summary>
        public List<AutoPeerReview> GetReviewByOrcid(string orcid)
        {
            List<AutoPeerReview> list = new List<AutoPeerReview>();

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetReview", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@OrcidId", orcid);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // ReviewId is read as text as well, so a numeric id of 42 arrives as
                            // "42".
                            list.Add(new AutoPeerReview
                            {
                                ReviewType = reader["ReviewType"] == DBNull.Value ? null : reader["ReviewType"].ToString(),
                                Sources = reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString(),
                                Org = reader["Org"] == DBNull.Value ? null : reader["Org"].ToString(),
                                ReviewId = reader["ReviewId"] == DBNull.Value ? null : reader["ReviewId"].ToString(),
                                CompletionDate = reader["CompletionDate"] == DBNull.Value ? null : reader["CompletionDate"].ToString(),
                            });

                        }
                    }

                    return list;
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as the works lookup and differs only in calling spGetBooks. A
        /// change to one of the three AutoManualScript column lists should be mirrored in the other
        /// two.
        /// </summary>
        public List<AutoManualScript> GetBookByOrcid(string orcid)
        {
            List<AutoManualScript> list = new List<AutoManualScript>();

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetBooks", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@OrcidId", orcid);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new AutoManualScript
                            {
                                Title = reader["Title"] == DBNull.Value ? null : reader["Title"].ToString(),
                                Contributors = reader["Contributors"] == DBNull.Value ? null : reader["Contributors"].ToString(),
                                Sources = reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString(),
                                LastModified = reader["LastModified"] == DBNull.Value ? null : reader["LastModified"].ToString(),
                                AddedDatge = reader["AddedDatge"] == DBNull.Value ? null : reader["AddedDatge"].ToString(),
                                DOI = reader["DOI"] == DBNull.Value ? null : reader["DOI"].ToString(),
                                Types = reader["Typess"] == DBNull.Value ? null : reader["Typess"].ToString(),
                                Years = reader["Years"] == DBNull.Value ? null : reader["Years"].ToString(),
                            });

                        }
                    }

                    return list;
                }
            }
        }
        /// <summary>
        /// Calls spGetConference with the same eight-column mapping. If the procedure returns rows
        /// that lack one of those columns, mapping the first row throws.
        /// </summary>
        public List<AutoManualScript> GetConferenceByOrcid(string orcid)
        {
            List<AutoManualScript> list = new List<AutoManualScript>();

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetConference", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@OrcidId", orcid);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new AutoManualScript
                            {
                                Title = reader["Title"] == DBNull.Value ? null : reader["Title"].ToString(),
                                Contributors = reader["Contributors"] == DBNull.Value ? null : reader["Contributors"].ToString(),
                                Sources = reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString(),
                                LastModified = reader["LastModified"] == DBNull.Value ? null : reader["LastModified"].ToString(),
                                AddedDatge = reader["AddedDatge"] == DBNull.Value ? null : reader["AddedDatge"].ToString(),
                                DOI = reader["DOI"] == DBNull.Value ? null : reader["DOI"].ToString(),
                                Types = reader["Typess"] == DBNull.Value ? null : reader["Typess"].ToString(),
                                Years = reader["Years"] == DBNull.Value ? null : reader["Years"].ToString(),
                            });
                        }
                    }

                    return list;
                }
            }
        }
    }
}
