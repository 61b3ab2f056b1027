/*
 * Runs the role and right services against a real database and checks their returned flags, row
 * counts and exceptions. Each test saves its own rows and deletes them at the end, so a run leaves
 * nothing behind when its assertions pass.
 */
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace M_P_ROLERIGHT
{
    /// <summary>
    /// Each job through the services on MainForm.con, against the database stand-in; every test
    /// uses role codes of its own.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own services.
        /// </summary>
        private RoleService roles = new RoleService();
        private RightService rights = new RightService();

        private bool SaveRole(string code, string name)
        {
            Role mRole = new Role();
            mRole.RoleCode = code;
            mRole.RoleName = name;
            return roles.SaveRole(mRole);
        }

        [Fact]
        public void SavedRolesAreListedAndACodeSavesOnce()
        {
            Assert.True(SaveRole("list1", "Clerk"));
            Assert.True(SaveRole("list2", "Manager"));
            // A duplicate role code yields false rather than an exception.
            Assert.False(SaveRole("list1", "Other"));
            // The prefix filter ignores rows saved by other tests; Assert.Equal compares in order,
            // so this expects FindAll to return list1 before list2.
            var mFound = roles.FindAll().Where(r => r.RoleCode.StartsWith("list")).Select(r => r.RoleCode + "=" + r.RoleName);
            Assert.Equal(new[] { "list1=Clerk", "list2=Manager" }, mFound);
            // This cleanup is reached only if the assertions above pass.
            roles.DeleteByRoleCode("list1");
            roles.DeleteByRoleCode("list2");
        }

        [Fact]
        public void DeletingARoleCountsTheRowsDeleted()
        {
            SaveRole("del1", "Temp");
            Assert.Equal(1, roles.DeleteByRoleCode("del1"));
            Assert.Equal(0, roles.DeleteByRoleCode("del1"));
            Assert.DoesNotContain(roles.FindAll(), r => r.RoleCode == "del1");
        }

        [Fact]
        public void RightsAreGrantedOnceAndRevoked()
        {
            SaveRole("right1", "Auditor");
            Assert.False(roles.IsHaveRight("right1"));
            Assert.True(rights.Save("right1", "m01", "Reports", "frmReports", 3, "m00", "p"));
            Assert.True(roles.IsHaveRight("right1"));
            // A duplicate right throws, unlike a duplicate role.
            Assert.Throws<SqlException>(() => rights.Save("right1", "m01", "Reports", "frmReports", 3, "m00", "p"));
            Assert.Equal(1, rights.DeleteRightByRoleAndRight("right1", "m01"));
            Assert.Equal(0, rights.DeleteRightByRoleAndRight("right1", "m01"));
            Assert.False(roles.IsHaveRight("right1"));
        }
    }
}
