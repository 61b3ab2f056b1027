/*
 * Writes role-to-right assignments through stored procedures on the connection held in
 * MainForm.con. One method removes a single right from a role, and the other saves a right with
 * its name, position, menu number, parent code and parameter. Each call copies that connection
 * into con, opens it if it is closed, and closes it when the procedure returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace M_P_ROLERIGHT
{
    public class RightService
    {
        /// <summary>
        /// Public, and overwritten with MainForm.con at the start of each method, so it reflects
        /// the connection used by the most recent call.
        /// </summary>
        public SqlConnection con = null;
        public RightService()
        {
        }


        /// <summary>
        /// Runs proc_DeleteRight for one role code and right code pair and returns the row count
        /// that the procedure reports.
        /// </summary>
        public int DeleteRightByRoleAndRight(string roleCode,string rightCode)
        {
            con = MainForm.con;
            SqlParameter mRoleCode = new SqlParameter("roleCode",roleCode);
            SqlParameter mRightcode = new SqlParameter("rightCode", rightCode);
            SqlCommand mCommand = new SqlCommand("proc_DeleteRight",con);
        mCommand.Parameters.Add(mRoleCode);
            mCommand.Parameters.Add(mRightcode);
            
        mCommand.CommandType = CommandType.StoredProcedure;
            if (con.State == ConnectionState.Closed) con.Open();
            int count = 0;
            try
            {
                // Returns the affected row count; an error reaches the caller. The connection is
                // closed on both paths.
                count = mCommand.ExecuteNonQuery();
                con.Close();
            }
            catch (Exception ex)
            {
                ex.ToString();
                con.Close();
                throw;
            }
            return count;
        }

        /// <summary>
        /// Returns true only when the procedure reports at least one affected row; a count of 0, or
        /// -1 when the procedure suppresses row counts, gives false.
        /// </summary>
        public bool Save(string roleCode, string rightCode, string rightName, string physicsposition, int menuno, string fatercode, string parameter)
        {

            con = MainForm.con;
            SqlCommand mCommand = new SqlCommand("proc_SaveRight", con);
            SqlParameter mRoleCode = new SqlParameter("roleCode", roleCode);
            SqlParameter mRightcode = new SqlParameter("rightCode", rightCode);
            SqlParameter mRightName = new SqlParameter("rightName", rightName);
            SqlParameter mPhysicsposition = new SqlParameter("physicsposition", physicsposition);
            SqlParameter mMenuno = new SqlParameter("menuno", menuno);
            SqlParameter mFatercode = new SqlParameter("fatercode", fatercode);
            SqlParameter mParameter = new SqlParameter("parameter", parameter);

            SqlParameter[] myPara ={ mRoleCode, mRightcode, mRightName, mPhysicsposition, mMenuno, mFatercode, mParameter };
            mCommand.Parameters.AddRange(myPara);

            mCommand.CommandType = CommandType.StoredProcedure;
            if (con.State == ConnectionState.Closed) con.Open();
            // An exception here reaches the caller before Close runs.
            int count = mCommand.ExecuteNonQuery();
            con.Close();
            if (count > 0)
                return true;
            else
                return false;

        }
    }
}
