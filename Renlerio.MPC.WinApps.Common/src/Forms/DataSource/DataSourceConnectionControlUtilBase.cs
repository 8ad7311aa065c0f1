/*
 * Base panel for data source connection utilities: a title strip at the top, a thin separator
 * painted under it, and a virtual Execute that subclasses override to run their action. Subclasses
 * set Title or call HideTitle in their constructors, and OnPaint checks the title label's
 * visibility on each paint to decide whether to draw the separator.
 */
using System.Drawing;
using System.Windows.Forms;
using Renlerio.MPC.WinApps.Common.Drawing;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public partial class DataSourceConnectionControlUtilBase : DataSourceConnectionControlBase
    {
        /// <summary>
        /// Inset of the separator from both the left and right edges; VMARGIN is its gap below the
        /// tool strip.
        /// </summary>
        private const int HMARGIN = 3;
        private const int VMARGIN = 2;

        #region Init and Dispose

        public DataSourceConnectionControlUtilBase(IDataSourceConnectionControlHost host)
            : base(host)
        {
            InitializeComponent();

            // strip font style of bold if using classic themes
            if(!WinAppsUtil.IsVisualStylesEnabled())
                toolTitle.Font = new Font(toolTitle.Font, FontStyle.Regular);
        }

        #endregion

        #region Public Methods

        public string Title
        {
            get { return toolTitle.Text; }
            set { toolTitle.Text = value; }
        }

        /// <summary>
        /// Removes the title and accompanying divider.
        /// </summary>
        protected void HideTitle()
        {
            toolTitle.Visible = false;
        }

        public virtual void Execute()
        {
        }

        #endregion

        #region Event Handlers

        [System.Diagnostics.DebuggerStepThrough]
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (toolTitle.Visible)
            {
                // With the designer's 25-pixel strip at y 0 and a 500-wide client, the line starts
                // at (3, 27) and runs 500 - 3 - 3 = 494 pixels.
                var p = new Point(HMARGIN, tools.Bottom + VMARGIN);
                e.Graphics.DrawSeparatorLine(p, ClientSize.Width - HMARGIN - HMARGIN, 1,
                    SystemColors.Control.AlterBrightness(-0.08f));
            }
        }

        #endregion
    }
}
