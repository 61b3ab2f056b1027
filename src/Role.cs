/*
 * Holds one role's code and name, which RoleService fills from query rows and passes to the save
 * procedure.
 */
namespace M_P_ROLERIGHT
{
    public class Role
    {
        private string roleCode;

        public string RoleCode
        {
            get { return roleCode; }
            set { roleCode = value; }
        }

        private string roleName;

        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }

    }
}
