/*
 * Docks an MDI child form to fill its MdiClient area and turns the native Maximize into that fill
 * docking, restoring a sizable, bounded window when the fill docking is removed. On the first
 * Activated event, the form finds the MdiClient among its parent form's controls and docks to fill
 * it. DockChanged then switches the border style and restores the size. _beforeMaximized holds the
 * size that undocking returns to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Renlerio.MPC.WinApps.Common.Forms
{
    public abstract class DockableMdiChildFormBase : Form
    {
        private Size _beforeMaximized;
        private MdiClient _mdiClient;
        private bool _isMaximized;

        protected DockableMdiChildFormBase()
        {
            this.StartPosition = FormStartPosition.Manual;
            this.Activated += ExpMdiForm_Activated;
            this.DockChanged += ExpMdiForm_DockChanged;
        }

        private void ExpMdiForm_DockChanged(object sender, EventArgs e)
        {
            // _isMaximized tracks fill docking, not WindowState, which fixLayout keeps at Normal.
            this._isMaximized = this.Dock == DockStyle.Fill;

            if (this._isMaximized)
            {
                this.FormBorderStyle = FormBorderStyle.None;
            }
            else
            {
                this.FormBorderStyle = FormBorderStyle.Sizable;
                // Any non-Fill docking, such as Left, is reset to None so the form floats freely.
                this.Dock = DockStyle.None;

                // Clamp the restored size to 4 pixels inside the client area, e.g. client 800x600
                // and saved 1000x500 give width 796 and height 500.
                int height = this._beforeMaximized.Height > this._mdiClient.Size.Height - 4
                              ? this._mdiClient.Size.Height - 4
                              : this._beforeMaximized.Height;
                int width = this._beforeMaximized.Width > this._mdiClient.Size.Width - 4
                             ? this._mdiClient.Size.Width - 4
                             : this._beforeMaximized.Width;

                this.Size = new Size(width, height);
            }
        }

        protected MdiClient MdiClient
        {
            get { return this._mdiClient; }
        }

        private void ExpMdiForm_Activated(object sender, EventArgs e)
        {
            // Unsubscribing makes the lookup and initial fill happen only on the first activation.
            this.Activated -= ExpMdiForm_Activated;
            this._mdiClient = getMdiClient();
            setupInitialLayout();
        }

        private MdiClient getMdiClient()
        {
            foreach (Control ctrl in this.ParentForm.Controls)
            {
                if (ctrl is MdiClient)
                {
                    return ctrl as MdiClient;
                }
            }

            return null;
        }

        private void setupInitialLayout()
        {
            this.Dock = DockStyle.Fill;
            this.Size = this._mdiClient.Size;
            this.Location = new Point(0, 0);
            // The initial restore size is the full client size.
            this._beforeMaximized = this.Size;
        }

        protected override void OnResize(EventArgs e)
        {
            fixLayout();
            base.OnResize(e);
        }

        private void fixLayout()
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                // The native maximize is undone and replaced by fill docking.
                this.WindowState = FormWindowState.Normal;

                // Save the size only while floating, so a repeated maximize keeps the pre-fill
                // size.
                if (!this._isMaximized)
                {
                    this._beforeMaximized = this.Size;
                    this.Dock = DockStyle.Fill;
                }
            }
        }
    }
}
