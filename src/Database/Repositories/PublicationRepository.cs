/*
 * Saves and loads a user's reviewer preferences through the spInsertPublicationData and
 * spGetPublication stored procedures. Each call opens and disposes its own SqlConnection from the
 * connection string given to the constructor, so an instance holds no open connection between
 * calls. InsertPublication flattens the list properties to comma-joined strings, and
 * GetPublication reverses that by splitting, putting empty lists, 0, false or empty strings in
 * place of database nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class PublicationRepository
    {
        /// <summary>
        /// The only state kept; nothing checks it until a method opens a connection.
        /// </summary>
        private readonly string _connectionString;
        public PublicationRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Returns true once the procedure runs and false if execution throws; a failure in Open or
        /// while adding parameters happens before the try and still propagates as an exception.
        /// </summary>
        public bool InsertPublication(Publication publication)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("spInsertPublicationData", connection))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@UserInfoID", publication.UserInfoID);
                    // The list columns are stored comma-joined, as GetPublication splits them on
                    // commas (so an entry holding a comma comes back as several); a null or empty
                    // list becomes SQL NULL.
                    command.Parameters.AddWithValue("@DOI", publication.DOI != null && publication.DOI.Any() ? string.Join(",", publication.DOI) : DBNull.Value);
                    command.Parameters.AddWithValue("@Experties", publication.Experties != null && publication.Experties.Any() ? string.Join(",", publication.Experties) : DBNull.Value);
                    command.Parameters.AddWithValue("@ArticleNo", publication.ArticleNo);
                    command.Parameters.AddWithValue("@RejectedPublisher", publication.RejectedPublisher != null && publication.RejectedPublisher.Any() ? string.Join(",", publication.RejectedPublisher) : DBNull.Value);
                    command.Parameters.AddWithValue("@RejectedJournal", publication.RejectedJournal != null && publication.RejectedJournal.Any() ? string.Join(",", publication.RejectedJournal) : DBNull.Value);
                    command.Parameters.AddWithValue("@MeshKeyWord", publication.MeshKeyWord != null && publication.MeshKeyWord.Any() ? string.Join(",", publication.MeshKeyWord) : DBNull.Value);
                    command.Parameters.AddWithValue("@IsAffiliated", publication.IsAffiliated);
                    // Scalar strings and flags go through as they are, without the null-to-DBNull
                    // mapping the list columns get.
                    command.Parameters.AddWithValue("@ExperienceIn", publication.ExperienceIn);
                    command.Parameters.AddWithValue("@JournalName", publication.JournalName);
                    command.Parameters.AddWithValue("@TurnaroundTime", publication.TurnaroundTime);
                    command.Parameters.AddWithValue("@Frequency", publication.Frequency);
                    command.Parameters.AddWithValue("@Interest", publication.Interest);
                    command.Parameters.AddWithValue("@IsSummaryReceive", publication.IsSummaryReceive);
                    command.Parameters.AddWithValue("@ReviewType", publication.ReviewType);
                    command.Parameters.AddWithValue("@Iscoreviewing", publication.Iscoreviewing);
                    command.Parameters.AddWithValue("@IsReward", publication.IsReward);
                    try
                    {
                        command.ExecuteNonQuery();
                        return true;
                    }
                    catch(Exception ex)
                    {
                        // The error is only written to the console; the caller sees false and
                        // cannot tell why.
                        Console.WriteLine(ex.Message);
                        return false;
                    }
                    
                    
                }
            }
        }
        /// <summary>
        /// Returns a new Publication even when no row matches; then the lists stay null and numbers
        /// 0, unlike a matched row whose list columns were null, which yields empty lists. With
        /// several rows each overwrites the previous, so the last row wins.
        /// </summary>
        public Publication GetPublication(int Id)
        {
            var publication = new Publication();
            using(SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("spGetPublication", connection))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@Id", Id);
                    var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Example: "a,b" gives ["a", "b"], but an empty-string column gives [""],
                        // one empty entry, since only DBNull maps to an empty list.
                        publication.DOI = reader["DOI"] == DBNull.Value ? new List<string>() : reader["DOI"].ToString().Split(',').ToList();
                        publication.Experties = reader["Experties"] == DBNull.Value ? new List<string>() : reader["Experties"].ToString().Split(',').ToList();
                        // A null ArticleNo reads as 0, the same as a stored zero.
                        publication.ArticleNo = Convert.ToInt32(reader["ArticleNo"] == DBNull.Value ? 0 : reader["ArticleNo"]);
                        publication.RejectedPublisher = reader["RejectedPublisher"] == DBNull.Value ? new List<string>() : reader["RejectedPublisher"].ToString().Split(',').ToList();
                        publication.RejectedJournal = reader["RejectedJournal"] == DBNull.Value ? new List<string>() : reader["RejectedJournal"].ToString().Split(',').ToList();
                        publication.MeshKeyWord = reader["MeshKeyWord"] == DBNull.Value ? new List<string>() : reader["MeshKeyWord"].ToString().Split(',').ToList();
                        // Null flags read as false, so a null and a stored false look alike.
                        publication.IsAffiliated = Convert.ToBoolean(reader["IsAffiliated"] == DBNull.Value ? false : reader["IsAffiliated"]);
                        // The fallback here is the int 0, so a null column yields the string "0"
                        // rather than an empty string.
                        publication.ExperienceIn = Convert.ToString(reader["ExperienceIn"] == DBNull.Value ? 0 : reader["ExperienceIn"]);
                        publication.JournalName = Convert.ToString(reader["JournalName"] == DBNull.Value ? string.Empty : reader["JournalName"]);
                        publication.TurnaroundTime = Convert.ToString(reader["TurnaroundTime"] == DBNull.Value ? string.Empty : reader["TurnaroundTime"]);
                        publication.Frequency = Convert.ToString(reader["Frequency"] == DBNull.Value ? string.Empty : reader["Frequency"]);
                        publication.Interest = Convert.ToString(reader["Interest"] == DBNull.Value ? string.Empty : reader["Interest"]);
                        publication.IsSummaryReceive = Convert.ToBoolean(reader["IsSummaryReceive"] == DBNull.Value ? false : reader["IsSummaryReceive"]);
                        publication.ReviewType = Convert.ToString(reader["ReviewType"] == DBNull.Value ? string.Empty : reader["ReviewType"]);
                        publication.Iscoreviewing = Convert.ToBoolean(reader["Iscoreviewing"] == DBNull.Value ? false : reader["Iscoreviewing"]);
                        publication.IsReward = Convert.ToString(reader["IsReward"] == DBNull.Value ? string.Empty : reader["IsReward"]);
                    }
                }
            }
            return publication;
        }
        
    }
}
