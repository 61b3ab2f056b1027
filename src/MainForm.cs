/*
 * Builds a single window whose grid lists the roles and whose text fields edit a role and one of
 * its rights, with each button handing the field values to a new RoleService or RightService. The
 * grid is filled on Load and refilled after every role save or delete. Clicking a row copies that
 * role's code and name into the role fields. The role code box then serves as the key for saving
 * and deleting rights as well.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace M_P_ROLERIGHT
{
    /// <summary>
    /// The program's one window: the roles on the left, the fields of a role and of one of its
    /// rights on the right. Holds the connection that every service uses.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Built when the type is first used; if the config has no "RoleRight" entry, reading
        /// ConnectionString throws and the type fails to initialize.
        /// </summary>
        public static SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["RoleRight"].ConnectionString);
        private DataGridView gridRoles = new DataGridView();
        private TextBox txtRoleCode, txtRoleName, txtRightCode, txtRightName, txtPhysicsposition, txtFatercode, txtParameter;
        private NumericUpDown numMenuno;

        public MainForm()
        {
            Text = "Roles and rights";
            ClientSize = new Size(600, 330);
            gridRoles.SetBounds(10, 10, 260, 310);
            gridRoles.ReadOnly = true;
            gridRoles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // The handler reads CurrentRow rather than the clicked cell's row index.
            gridRoles.CellClick += RoleChosen;
            Controls.Add(gridRoles);
            txtRoleCode = AddField("Role code", 10, new TextBox());
            txtRoleName = AddField("Role name", 40, new TextBox());
            AddButton("Save", 290, 70, SaveRole);
            AddButton("Delete", 380, 70, DeleteRole);
            txtRightCode = AddField("Right code", 120, new TextBox());
            txtRightName = AddField("Right name", 150, new TextBox());
            txtPhysicsposition = AddField("Physicsposition", 180, new TextBox());
            // NumericUpDown tops out at 100 by default; raising Maximum to int.MaxValue keeps the
            // (int) cast in SaveRight from overflowing, and Minimum stays at 0.
            numMenuno = AddField("Menu no", 210, new NumericUpDown());
            numMenuno.Maximum = int.MaxValue;
            txtFatercode = AddField("Father code", 240, new TextBox());
            txtParameter = AddField("Parameter", 270, new TextBox());
            AddButton("Save right", 290, 300, SaveRight);
            AddButton("Delete right", 380, 300, DeleteRight);
            // Filling the grid waits for Load, so it happens when the form is first shown rather
            // than in the constructor.
            Load += delegate { LoadRoles(); };
        }

        /// <summary>
        /// Places a caption at x 290 and the field at x 390, with the label 3 pixels lower to line
        /// up with the text; for top 10 the label sits at y 13. Returns the field with its own type
        /// so the caller can keep it.
        /// </summary>
        private T AddField<T>(string caption, int top, T field) where T : Control
        {
            Label mLabel = new Label();
            mLabel.Text = caption;
            mLabel.SetBounds(290, top + 3, 100, 20);
            field.SetBounds(390, top, 200, 20);
            Controls.Add(mLabel);
            Controls.Add(field);
            return field;
        }

        private void AddButton(string caption, int left, int top, EventHandler click)
        {
            Button mButton = new Button();
            mButton.Text = caption;
            mButton.SetBounds(left, top, 85, 24);
            mButton.Click += click;
            Controls.Add(mButton);
        }

        private void LoadRoles()
        {
            gridRoles.DataSource = new RoleService().FindAll();
        }

        private void RoleChosen(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows.
            if (gridRoles.CurrentRow == null) return;
            // Relies on the grid being bound to Role objects, as LoadRoles' FindAll result is.
            Role mRole = (Role)gridRoles.CurrentRow.DataBoundItem;
            txtRoleCode.Text = mRole.RoleCode;
            txtRoleName.Text = mRole.RoleName;
        }

        private void SaveRole(object sender, EventArgs e)
        {
            Role mRole = new Role();
            mRole.RoleCode = txtRoleCode.Text;
            mRole.RoleName = txtRoleName.Text;
            // SaveRole returns false for a role code that already exists, as the tests show; the
            // grid is reloaded either way.
            if (!new RoleService().SaveRole(mRole)) MessageBox.Show("The role was not saved.");
            LoadRoles();
        }

        private void DeleteRole(object sender, EventArgs e)
        {
            RoleService mService = new RoleService();
            try
            {
                // Deletion is tried only when the role holds no rights; a result of 0 means no
                // role had that code. The grid reloads after either branch, but not when a
                // SqlException skips to the catch.
                if (mService.IsHaveRight(txtRoleCode.Text)) MessageBox.Show("The role still holds rights and was not deleted.");
                else if (mService.DeleteByRoleCode(txtRoleCode.Text) == 0) MessageBox.Show("No role was deleted.");
                LoadRoles();
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void SaveRight(object sender, EventArgs e)
        {
            try
            {
                // Saving the same role and right codes a second time throws SqlException rather
                // than returning false, so that case lands in the catch.
                if (!new RightService().Save(txtRoleCode.Text, txtRightCode.Text, txtRightName.Text, txtPhysicsposition.Text, (int)numMenuno.Value, txtFatercode.Text, txtParameter.Text))
                    MessageBox.Show("The right was not saved.");
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DeleteRight(object sender, EventArgs e)
        {
            try
            {
                // Returns 0 when no right matches the role and right code pair.
                if (new RightService().DeleteRightByRoleAndRight(txtRoleCode.Text, txtRightCode.Text) == 0) MessageBox.Show("No right was deleted.");
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
