using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class AutoOrcid
    {
        private readonly string _connectionString;
        public AutoOrcid(string connectionString)
        {
            _connectionString = connectionString;
        }
        public List<AutoManualScript> GetWorksByOrcid(string orcid)
        {
            List<AutoManualScript> list = new List<AutoManualScript>();

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spGetWorks", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@OrcidId", orcid);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new AutoManualScript
                            {
                                Title = Convert.ToString(reader["Title"] == DBNull.Value ? null : reader["Title"].ToString()),
                                Contributors = Convert.ToString(reader["Contributors"] == DBNull.Value ? null : reader["Contributors"].ToString()),
                                Sources = Convert.ToString(reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString()),
                                LastModified = Convert.ToString(reader["LastModified"] == DBNull.Value ? null : reader["LastModified"].ToString()),
                                AddedDatge = Convert.ToString(reader["AddedDatge"] == DBNull.Value ? null : reader["AddedDatge"].ToString()),
                                DOI = Convert.ToString(reader["DOI"] == DBNull.Value ? null : reader["DOI"].ToString()),
                                Types = Convert.ToString(reader["Typess"] == DBNull.Value ? null : reader["Typess"].ToString()),
                                Years = Convert.ToString(reader["Years"] == DBNull.Value ? null : reader["Years"].ToString()),

                            });

                        }
                    }

                    return list;
                }
            }
        }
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
                            list.Add(new AutoPeerReview
                            {
                                ReviewType = Convert.ToString(reader["ReviewType"] == DBNull.Value ? null : reader["ReviewType"].ToString()),
                                Sources = Convert.ToString(reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString()),
                                Org = Convert.ToString(reader["Org"] == DBNull.Value ? null : reader["Org"].ToString()),
                                ReviewId = Convert.ToString(reader["ReviewId"] == DBNull.Value ? null : reader["ReviewId"].ToString()),
                                CompletionDate = Convert.ToString(reader["CompletionDate"] == DBNull.Value ? null : reader["CompletionDate"].ToString()),
                            });

                        }
                    }

                    return list;
                }
            }
        }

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
                                Title = Convert.ToString(reader["Title"] == DBNull.Value ? null : reader["Title"].ToString()),
                                Contributors = Convert.ToString(reader["Contributors"] == DBNull.Value ? null : reader["Contributors"].ToString()),
                                Sources = Convert.ToString(reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString()),
                                LastModified = Convert.ToString(reader["LastModified"] == DBNull.Value ? null : reader["LastModified"].ToString()),
                                AddedDatge = Convert.ToString(reader["AddedDatge"] == DBNull.Value ? null : reader["AddedDatge"].ToString()),
                                DOI = Convert.ToString(reader["DOI"] == DBNull.Value ? null : reader["DOI"].ToString()),
                                Types = Convert.ToString(reader["Typess"] == DBNull.Value ? null : reader["Typess"].ToString()),
                                Years = Convert.ToString(reader["Years"] == DBNull.Value ? null : reader["Years"].ToString()),
                            });

                        }
                    }

                    return list;
                }
            }
        }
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
                                Title = Convert.ToString(reader["Title"] == DBNull.Value ? null : reader["Title"].ToString()),
                                Contributors = Convert.ToString(reader["Contributors"] == DBNull.Value ? null : reader["Contributors"].ToString()),
                                Sources = Convert.ToString(reader["Sources"] == DBNull.Value ? null : reader["Sources"].ToString()),
                                LastModified = Convert.ToString(reader["LastModified"] == DBNull.Value ? null : reader["LastModified"].ToString()),
                                AddedDatge = Convert.ToString(reader["AddedDatge"] == DBNull.Value ? null : reader["AddedDatge"].ToString()),
                                DOI = Convert.ToString(reader["DOI"] == DBNull.Value ? null : reader["DOI"].ToString()),
                                Types = Convert.ToString(reader["Typess"] == DBNull.Value ? null : reader["Typess"].ToString()),
                                Years = Convert.ToString(reader["Years"] == DBNull.Value ? null : reader["Years"].ToString()),
                            });
                        }
                    }

                    return list;
                }
            }
        }
    }
}
