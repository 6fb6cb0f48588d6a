/*
 * Registers users, checks credentials, and records logins and password changes through SQL Server
 * stored procedures. Every method opens its own connection from the stored connection string and
 * passes the caller's values as parameters, leaving the checks themselves to the procedures.
 * Results come back in differing shapes: booleans, a status string, or from ValidateData either a
 * boolean or a DataValidation object that callers must tell apart by type.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using Jalronor.PeerReview.Database.Model;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class LoginRepository
    {

        private readonly string _connectionString;
        public LoginRepository(string connectionString)
        {
            _connectionString = connectionString;
        }


        /// <summary>
        /// Runs InsertUser and reads NewUserInfoId from the first row only. A value of 0 or NULL
        /// gives false, any other id gives true, and later rows are ignored. When the procedure
        /// returns no rows, the method still returns true after closing the reader.
        /// </summary>
        public bool AddLogin(InsertUser users)
        {
            int id = 0;
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("InsertUser", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@EmailId", users.EmailId);
                    cmd.Parameters.AddWithValue("@UserId", users.UserInfoId);
                    cmd.Parameters.AddWithValue("@Password", users.Password);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // NULL is replaced with 0 before conversion, so a missing id falls into
                        // the false branch instead of throwing.
                        id = Convert.ToInt32(reader["NewUserInfoId"] == DBNull.Value ? 0 : reader["NewUserInfoId"]);
                        if (id == 0)
                        {
                            return false;
                        }

                        return true;
                    }

                    try
                    {
                        reader.Close();
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                }
            }
        }


        /// <summary>
        /// Returns the Status text from the last row of ValidateUserLogin. The result is an empty
        /// string when there are no rows or the value is NULL, and its meaning is set by the
        /// procedure.
        /// </summary>
        public string ValidateUserLogin(string Username, string Password)
        {
            string status = string.Empty;
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("ValidateUserLogin", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@UserName", Username);
                    cmd.Parameters.AddWithValue("@Password", Password);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        status = Convert.ToString(reader["Status"] == DBNull.Value ? string.Empty : reader["Status"]);
                    }
                }
            }

            return status;
        }



        /// <summary>
        /// The return type is object because the result depends on StatusCode in the first row. A
        /// code of 0, or NULL read as 0, gives false, and 1 gives true. Any other code, for example
        /// 2, returns a DataValidation filled with that row's name, email, mobile number and
        /// degree. With no rows at all an empty DataValidation comes back, so callers must test the
        /// runtime type.
        /// </summary>
        public object ValidateData(string EmailId, string Password)
        {
            DataValidation data = new DataValidation();
            int status = 3;
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("spDatavalidation", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@userName", EmailId);
                    cmd.Parameters.AddWithValue("@Password", Password);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        status = Convert.ToInt32(reader["StatusCode"] == DBNull.Value ? 0 : reader["StatusCode"]);
                        if (status == 0)
                        {
                            return false;
                        }

                        if (status == 1)
                        {
                            return true;
                        }

                        // Each NULL column becomes an empty string rather than null, so these five
                        // fields are never null after mapping.
                        data.FirstName = Convert.ToString(reader["FirstName"] == DBNull.Value ? string.Empty : reader["FirstName"]);
                        data.LastName = Convert.ToString(reader["LastName"] == DBNull.Value ? string.Empty : reader["LastName"]);
                        data.Email = Convert.ToString(reader["Email"] == DBNull.Value ? string.Empty : reader["Email"]);
                        data.MobileNo = Convert.ToString(reader["MobileNo"] == DBNull.Value ? string.Empty : reader["MobileNo"]);
                        data.AccademicDegree = Convert.ToString(reader["AccademicDegree"] == DBNull.Value ? string.Empty : reader["AccademicDegree"]);
                        return data;
                    }
                }
            }

            return data;
        }



        /// <summary>
        /// Records a login through InsertLoginEntry. Any exception while executing yields false,
        /// while a failure in Open propagates.
        /// </summary>
        public bool InsertLoginEntry(string Username, string Password)
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("InsertLoginEntry", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@EmailId", Username);
                    cmd.Parameters.AddWithValue("@Password", Password);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    
                }
            }
            
        }


        /// <summary>
        /// Updates the stored password for an email through spUpdatePasswordonMail and returns
        /// false only on a SqlException during execution.
        /// </summary>
        public bool InsertPassword(string EmailId, string Password)
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("spUpdatePasswordonMail", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@EmailId", EmailId);
                    cmd.Parameters.AddWithValue("Password", Password);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        return true;
                    }
                    catch (SqlException sqlEx)
                    {
                        return false;
                    }
                }
            }
        }




    }
}
