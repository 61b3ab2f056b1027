/*
 * Lists, saves and deletes roles, and asks proc_IsChild about a role code, by calling stored
 * procedures on the connection taken from MainForm.con. Each method copies that connection into
 * con and opens it if it is closed. FindAll turns each result row into a Role through ToRole and
 * closes the connection afterwards. The other methods leave it open on a normal return, and
 * SaveRole closes it only when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;

namespace M_P_ROLERIGHT
{
    public class RoleService
    {
        public SqlConnection con = null;

        public RoleService()
        {
        }





        /// <summary>
        /// Returns an empty list when the procedure yields no rows; the list keeps the row order of
        /// the result.
        /// </summary>
        public List<Role> FindAll()
        {
            con = MainForm.con;
            List<Role> mList = new List<Role>();
            SqlCommand mCommand = new SqlCommand("proc_SelectRole", con);
            SqlDataReader mdr;

            if (con.State == ConnectionState.Closed) con.Open();
            mCommand.CommandType = CommandType.StoredProcedure;
            mdr = mCommand.ExecuteReader();
            try
            {
                while (mdr.Read())
                {
                    mList.Add(ToRole(mdr));
                }
            }
            finally
            {
                // Closes the reader and the shared connection after every listing, also when a
                // row can't be read, even if a caller had opened the connection.
                mdr.Close();
                con.Close();
            }
            return mList;
        }

        /// <summary>
        /// Any exception is swallowed after closing the connection, which leaves result at 0 so the
        /// method returns false; callers can't tell a failure from a save that affected no rows.
        /// </summary>
        public bool SaveRole(Role role)
        {
            int result = 0;
            try
            {
                con = MainForm.con;
                SqlCommand myCommand = new SqlCommand("proc_SaveRole", con);
                SqlParameter mRoleCode = new SqlParameter("roleCode", role.RoleCode);
                SqlParameter mRoleName = new SqlParameter("roleName", role.RoleName);
                myCommand.Parameters.Add(mRoleCode);
                myCommand.Parameters.Add(mRoleName);
                myCommand.CommandType = CommandType.StoredProcedure;
                if (con.State == ConnectionState.Closed) con.Open();
                result = myCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                con.Close();
                ex.ToString();
            }

            if (result > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reads column 0 as the code and column 1 as the name by ordinal, so the procedure's
        /// column order matters; GetString throws on a NULL value.
        /// </summary>
        private Role ToRole(SqlDataReader dr)
        {
            Role role = new Role();
            role.RoleCode = dr.GetString(0);
            role.RoleName = dr.GetString(1);
            return role;
        }

        /// <summary>
        /// Returns the row count that proc_DeleteRole reports for the given code.
        /// </summary>
        public int DeleteByRoleCode(string roleCode)
        {
            con = MainForm.con;
            SqlParameter mRoleCode = new SqlParameter("roleCode", roleCode);
            SqlCommand mCommand = new SqlCommand("proc_DeleteRole", con);
            mCommand.Parameters.Add(mRoleCode);
            if (con.State == ConnectionState.Closed) con.Open();
            mCommand.CommandType = CommandType.StoredProcedure;
            int count = 0;
            try
            {
                 // Errors reach the caller; the connection stays open either way.
                 count = mCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                throw;
            }
            return count;
        }

        /// <summary>
        /// Runs proc_IsChild with the role code and reads its integer output parameter once
        /// execution finishes; the return value of ExecuteScalar is unused.
        /// </summary>
        public bool IsHaveRight(string roleCode)
        {
            con = MainForm.con;
            SqlParameter mRoleCode = new SqlParameter("roleCode", roleCode);
            mRoleCode.Direction = ParameterDirection.Input;
            SqlParameter result = new SqlParameter("result", SqlDbType.Int);
            result.Direction = ParameterDirection.Output;

            SqlCommand mCommand = new SqlCommand("proc_IsChild", con);
            mCommand.Parameters.Add(mRoleCode);
            mCommand.Parameters.Add(result);
            if (con.State == ConnectionState.Closed) con.Open();
            mCommand.CommandType = CommandType.StoredProcedure;
            try
            {
                mCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
            // A positive output such as 2 yields true, and 0 yields false; a null output makes
            // int.Parse throw a FormatException.
            int  r = int.Parse(result.Value.ToString());
            if (r > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

    


    }
}
