/*
 * Stores and reads a user's institutional affiliation and its checkbox flag through SQL Server
 * stored procedures. Each method opens its own connection from the stored connection string, so
 * calls are independent and can come in any order. The insert and update methods turn execution
 * failures into a false return. The two readers let exceptions propagate and fall back to defaults
 * when no row comes back.
 */
using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Linq;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class InstitutionRepository
    {

        private readonly string _connectionString;
        public InstitutionRepository(string connectionString)
        {
            _connectionString = connectionString;
        }
        /// <summary>
        /// Sends all nine Institution fields to spInsertInstitutional and returns true once the
        /// call completes, discarding the scalar result. Only a SqlException raised during
        /// execution becomes false. An error from Open happens before the try and reaches the
        /// caller.
        /// </summary>
        public bool InsertInstitutional(Institution institution)
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("spInsertInstitutional", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@UserInfoId", institution.UseInfoId);
                    cmd.Parameters.AddWithValue("@DepartmentName", institution.DepartmentName);
                    cmd.Parameters.AddWithValue("@InstitutionName", institution.InstitutionName);
                    cmd.Parameters.AddWithValue("@Address", institution.Address);
                    cmd.Parameters.AddWithValue("@State", institution.State);
                    cmd.Parameters.AddWithValue("@City", institution.City);
                    cmd.Parameters.AddWithValue("@Country", institution.Country);
                    cmd.Parameters.AddWithValue("@PostalCode", institution.PostalCode);
                    cmd.Parameters.AddWithValue("@IsCheckBox", institution.IscheckBox);
                    try
                    {
                        cmd.ExecuteScalar();
                        return true;
                    }
                    catch (SqlException sqlEx)
                    {
                        return false;
                    }
                }
            }

        }


        /// <summary>
        /// Returns a new Institution filled from spGetInstitutional for the given id. With no row
        /// the object keeps its defaults rather than being null. With several rows each one
        /// overwrites the fields, so the last row wins. UseInfoId is not read back.
        /// </summary>
        public Institution GetInstitution(int id)
        {
            Institution institution = new Institution();
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                using (SqlCommand cmd = new SqlCommand("spGetInstitutional", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Id", id);
                    // Opening after the command is built works because the connection is first
                    // needed at ExecuteReader.
                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // Map the data from the data reader to the Institution object
                            institution.DepartmentName = reader["DepartmentName"] != DBNull.Value ? reader["DepartmentName"].ToString() : null;
                            institution.InstitutionName = reader["InstitutionName"] != DBNull.Value ? reader["InstitutionName"].ToString() : null;
                            institution.Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : null;
                            institution.State = reader["State"] != DBNull.Value ? reader["State"].ToString() : null;
                            institution.City = reader["City"] != DBNull.Value ? reader["City"].ToString() : null;
                            institution.Country = reader["Country"] != DBNull.Value ? reader["Country"].ToString() : null;
                            institution.PostalCode = reader["PostalCode"] != DBNull.Value ? reader["PostalCode"].ToString() : null;
                            // A NULL IsCheckBox is replaced with false before conversion, because
                            // Convert.ToBoolean throws when given DBNull.
                            institution.IscheckBox = Convert.ToBoolean(reader["IsCheckBox"] == DBNull.Value ? false : reader["IsCheckBox"]);

                        }
                    }

                }
            }

            return institution; 
        }


        /// <summary>
        /// Sets the checkbox flag for a user through spIsInstitutionCheck. Any exception during
        /// execution is written to the console and reported as false. An error from Open is outside
        /// the try and propagates.
        /// </summary>
        public bool UpdateInstitutionalCheck(int userinfoId, bool status)
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("spIsInstitutionCheck", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserInfo", userinfoId);
                    cmd.Parameters.AddWithValue("@Status", status);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        return true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Reads IsCheckBox for a user from spGetInstitutionalCheckbox. With no rows the result
        /// stays false, and with several rows the last one decides.
        /// </summary>
        public bool GetCheckBoxStatus(int userinfo)
        {
            bool status = false;
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("spGetInstitutionalCheckbox", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userinfo", userinfo);
                    SqlDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        status = Convert.ToBoolean(reader["IsCheckBox"] == DBNull.Value ? false : reader["IsCheckBox"]);
                    }

                    if (status == true)
                    {
                        return true;
                    }

                    return false;
                }
            }

        }
    }
}
