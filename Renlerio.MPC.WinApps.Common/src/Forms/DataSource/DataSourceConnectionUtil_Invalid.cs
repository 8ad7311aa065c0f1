/*
 * Panel that shows only a large invalid-utility notice: its title strip is hidden, and Execute is
 * overridden to do nothing.
 */
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
    public partial class DataSourceConnectionUtil_Invalid : DataSourceConnectionControlUtilBase
    {
        public DataSourceConnectionUtil_Invalid(IDataSourceConnectionControlHost host)
            : base(host)
        {
            InitializeComponent();
            HideTitle();
        }

        public override void Execute()
        {
            // do nothing
        }
    }
}
