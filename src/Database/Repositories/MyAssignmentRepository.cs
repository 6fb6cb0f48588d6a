/*
 * Fetches assignment rows through the GetInvitationDataOnStatusorJobId stored procedure, filtered
 * by an optional job id and status, and maps each row to a MyAssignment whose fields are all
 * strings. The repository holds only a connection string, and the single method opens, uses and
 * disposes its own connection on each call, so no state carries over between calls.
 */
using Jalronor.PeerReview.Database.Model;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;

namespace Jalronor.PeerReview.Database.Repositories
{
    public class MyAssignmentRepository
    {
        private readonly string _connectionString;

        public MyAssignmentRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        public List<MyAssignment> GetMyAssignment(string JobId, string Status)
        {
            List<MyAssignment> myAssignments = new List<MyAssignment>();

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("GetInvitationDataOnStatusorJobId", con))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // A null JobId or Status is sent as SQL NULL rather than left out, so a caller
                    // can omit either filter; how NULL is matched is decided inside the procedure.
                    cmd.Parameters.AddWithValue("@JobId", (object)JobId ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Status", (object)Status ?? DBNull.Value);

                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        // Every column, including CreatedOn and TAT, is turned into a string and
                        // NULL becomes an empty string, so a NULL column and a stored empty value
                        // look the same; a column name missing from the result set throws.
                        MyAssignment myAssignment = new MyAssignment
                        {
                            JobId = Convert.ToString(dr["JobId"] == DBNull.Value ? string.Empty : dr["JobId"]),
                            Status = Convert.ToString(dr["Status"] == DBNull.Value ? string.Empty : dr["Status"]),
                            Role = Convert.ToString(dr["Role"] == DBNull.Value ? string.Empty : dr["Role"]),
                            AssignTo = Convert.ToString(dr["AssignTo"] == DBNull.Value ? string.Empty : dr["AssignTo"]),
                            Action = Convert.ToString(dr["Action"] == DBNull.Value ? string.Empty : dr["Action"]),
                            CreatedOn = Convert.ToString(dr["CreatedOn"] == DBNull.Value ? string.Empty : dr["CreatedOn"]),
                            TAT = Convert.ToString(dr["TAT"] == DBNull.Value ? string.Empty : dr["TAT"])
                        };

                        myAssignments.Add(myAssignment);
                    }
                }
            }

            return myAssignments;
        }
    }
}
