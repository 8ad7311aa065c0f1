namespace Renlerio.Windows.Wmi
{
    using System;
    using System.IO;
    using System.Drawing;
    using System.Management;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Utility;

    /// <summary>
    /// A <see cref="Form"/> that wraps a <see cref="TreeView"/> control for selecting 
    /// a directory from a system.
    /// </summary>
    /// <remarks>
    /// This is a generated form that <see cref="FolderBrowser"/> maintains and
    /// you should avoid setting data to persist.  All async calls use a wait cursor.
    /// </remarks>
    internal sealed class FolderBrowserForm : Form
    {
        private TreeView tvFolders;
        private Label lblPath;
        private ImageList imgList;
        private IContainer components;
        private Button btnSelect;
        private Button btnCancel;
        //-----------------
        private const string NoPathSelected = "[ No path selected ]";
        /// <summary>
        /// An empty-text placeholder child gives an unloaded node its expand glyph. BeforeExpand
        /// recognizes it as the only child with this text.
        /// </summary>
        private const string UndeterminedChildren = "";
        /// <summary>
        /// Indexes into imgList: the closed and open folder images.
        /// </summary>
        private const int FOLDER_CLOSED = 0;
        private const int FOLDER_OPENED = 1;
        private IFolderBrowserData _data;
        private WmiCredentialPrompt _prompt; 
        private string _defaultPath;

        /// <summary>  
        /// Initializes a new instance of the <see cref="FolderBrowserForm"/> class.
        /// </summary>
        public FolderBrowserForm()
        {	
            InitializeComponent();
            lblPath.Text = NoPathSelected;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FolderBrowserForm));
            this.tvFolders = new System.Windows.Forms.TreeView();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.lblPath = new System.Windows.Forms.Label();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tvFolders
            // 
            this.tvFolders.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.tvFolders.ImageList = this.imgList;
            this.tvFolders.Location = new System.Drawing.Point(3, 27);
            this.tvFolders.Name = "tvFolders";
            this.tvFolders.Size = new System.Drawing.Size(376, 394);
            this.tvFolders.TabIndex = 0;
            this.tvFolders.DoubleClick += new System.EventHandler(this.tvFolders_DoubleClick);
            this.tvFolders.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFolders_BeforeSelect);
            this.tvFolders.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFolders_BeforeCollapse);
            this.tvFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFolders_BeforeExpand);
            // 
            // imgList
            // 
            this.imgList.ImageSize = new System.Drawing.Size(16, 16);
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lblPath
            // 
            this.lblPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPath.Location = new System.Drawing.Point(3, 3);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(376, 21);
            this.lblPath.TabIndex = 1;
            this.lblPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPath.UseMnemonic = false;
            // 
            // btnSelect
            // 
            this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelect.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSelect.Location = new System.Drawing.Point(220, 427);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.TabIndex = 2;
            this.btnSelect.Text = "Select";
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(301, 427);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // FolderBrowserForm
            // 
            this.AcceptButton = this.btnSelect;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(382, 455);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.tvFolders);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 325);
            this.Name = "FolderBrowserForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Folder Browser";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Sets a reference to the IFolderBrowserData implementation
        /// </summary>
        /// <param name="data"></param>
        internal void SetData(IFolderBrowserData data)
        {
            _data = data;
            // A new prompt is created on each call, tied to this form and the options current at
            // that moment.
            _prompt = new WmiCredentialPrompt(this, _data.ConnectionOptions);
        }

        /// <summary>
        /// Gets or sets the directory path.
        /// </summary>
        internal string SelectedPath
        {
            get 
            {
                // The label doubles as the selection. The placeholder text maps to an empty
                // string.
                return lblPath.Text == NoPathSelected ? string.Empty : lblPath.Text;
            }
            set 
            { 
                // Only stored; OnLoad applies it through drillToPath. The getter returns the
                // label, not this value.
                _defaultPath = value;
            }
        }

        /// <summary>
        /// Adds the root host to the TreeView control.  If
        /// the host is specified, all logicaldrives will
        /// display under the host.  If no host name has
        /// been provided, logicaldrives will display at the
        /// root level.
        /// </summary>
        private void populateRootDrives()
        {
            try
            {
                // this could take awhile
                this.Cursor = Cursors.WaitCursor;

                // clear nodes of anything that is currently
                // in the tree before adding any new nodes
                tvFolders.Nodes.Clear();

                TreeNodeCollection children = tvFolders.Nodes;
                TreeNode topNode = null;
          
                // if user wants the computer to display
                // insert the root computer name as the first node
                if (_data.ShowRoot)
                {
                    topNode = new TreeNode(_data.RootComputer);
                    children.Add(topNode);
                    children = topNode.Nodes;
                }

                // check drive mask to determine logicaldrive types
                try
                {
                    var disks = LogicalDisk.GetDisks(_data.RootComputer, _data.Condition, _prompt);
                    foreach (LogicalDisk disk in disks)
                    {
                        // LogicalDisk.DeviceID is formatted "d:"; tree view text and tag are formatted "d:\"
                        string text = disk.DeviceID;
                        if (!string.IsNullOrEmpty(disk.VolumeName))
                        {
                            text = text + " [ " + disk.VolumeName + " ]";
                        }

                        TreeNode driveNode = new TreeNode(text);
                        // A drive's tag is "C:\", so joining tags from the drive down gives a full
                        // path such as "C:\Windows\".
                        driveNode.Tag = disk.DeviceID + Path.DirectorySeparatorChar;
                        // Children load lazily on first expand.
                        driveNode.Nodes.Add( new TreeNode(UndeterminedChildren) );
                        
                        driveNode.ImageIndex = FOLDER_CLOSED;
                        driveNode.SelectedImageIndex = FOLDER_CLOSED;
                        
                        children.Add(driveNode);
                    }
                }
                catch(NullReferenceException)
                {
                    // user cancelled the credential prompt
                    Close();
                }

                // show computer contents
                if ( topNode != null )
                    topNode.Expand();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds children of declared parent node to
        /// treeview control
        /// </summary>
        private void populateChildren(TreeNode node)
        {
            try
            {
                // this could take awhile
                this.Cursor = Cursors.WaitCursor;

                string folder = getFolderName(node);	// with trailing dir separator
				if (folder.Length == 0)
					return; // Computer
				
                // "C:\Windows\" becomes "C:\Windows", and "C:\" becomes "C:", which
                // GetSubDirectories treats as the drive root.
                folder = folder.Substring(0, folder.Length-1);	// trim trailing dir separator

                // Get all subdirectories for the parent.
                // WMI requires the backslashes are in pairs, else you may get false "Not found" errors.
                TreeNodeCollection children = node.Nodes;
                try
                {
                    // When the prompt is cancelled this returns null, and the foreach throws the
                    // NullReferenceException caught below. The node is then left with no children.
                    Directory.DirectoryCollection dirs = Directory.GetSubDirectories(_data.RootComputer, folder, _prompt);
                    foreach (Directory dir in dirs)
                    {
                        if (okToShowDirectory(dir))
                        {
                            // Name is a full path, so "C:\Windows\System32" gives "System32".
                            string folderName = dir.Name.Substring(dir.Name.LastIndexOf(Path.DirectorySeparatorChar)+1);
                            TreeNode folderNode = new TreeNode(folderName);
                            folderNode.Tag = folderName + Path.DirectorySeparatorChar;
                            folderNode.Nodes.Add( new TreeNode(UndeterminedChildren) );

                            folderNode.ImageIndex = FOLDER_CLOSED;
                            folderNode.SelectedImageIndex = FOLDER_CLOSED;
                            children.Add(folderNode);
                        }
                    }
                }
                catch(NullReferenceException)
                {
                    // user cancelled the credential prompt
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Select and expand the node leading to a path in the tree view and
        /// set <see cref="SelectedPath"/>.
        /// </summary>
        private void drillToPath(string path)
        {
            if (path != null)
            {
                string[] pathSegments = path.Split(Path.DirectorySeparatorChar);
                // Matching starts at the drives: under the computer node when it is shown,
                // otherwise at the top level.
                TreeNodeCollection folderNodes = tvFolders.Nodes;
                if (_data.ShowRoot && folderNodes.Count > 0)
                    folderNodes = folderNodes[0].Nodes;
                foreach (string segment in pathSegments)
                {
                    // "C:\Windows" splits into "C:" and "Windows", which are compared against tags
                    // "C:\" and "Windows\".
                    var tag = segment +  Path.DirectorySeparatorChar;
					bool bDrillDeeper = false;
                    foreach (TreeNode node in folderNodes) 
                    {
                        if (((string)node.Tag).AreEqual(tag))
                        {
							tvFolders.SelectedNode = node;
							// Expanding raises BeforeExpand, which loads the real children so the
							// next segment has something to match.
							node.Expand();
							folderNodes = node.Nodes;
							bDrillDeeper = true;
                        }
                    }
					if (!bDrillDeeper)
						break;
                }
            }
        }
        /// <summary>
        /// Used to verify whether directory should be
        /// displayed in tree or not.
        /// </summary>
        /// <param name="dir">"win32_Directory" object</param>
        /// <returns>whether to display or not</returns>
        private bool okToShowDirectory(Directory dir)
        {
            FolderBrowserShowFlags mask = _data.Flags;
            
            if ((mask & FolderBrowserShowFlags.Compressed) == 0)
            {
                if (dir.Compressed)
                    return false;
            }

            if ((mask & FolderBrowserShowFlags.Hidden)  == 0)
            {
                if (dir.Hidden)
                    return false;
            }
            
            if ((mask & FolderBrowserShowFlags.System) == 0)
            {
                if (dir.System)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Retrieves the absolute path of the treenode.
        /// </summary>
        /// <param name="node">Selected treenode</param>
        /// <returns>Absolute path</returns>
        private string getFolderName(TreeNode node)
        {
            string result = string.Empty;

            // Tags are prepended while walking up. When ShowRoot is set, the computer node has no
            // parent and no tag, so it is left out.
            while (node != null && (!_data.ShowRoot || node.Parent != null))
            {
                result = node.Tag + result;
                node = node.Parent;
            }

            // No selection has a path
            return result == string.Empty ? NoPathSelected : result;
        }

        protected override void OnLoad(EventArgs e)
        {
            populateRootDrives();
            // The drives must be in the tree before the default path can be matched.
            drillToPath(_defaultPath);
        }
        /// <summary>
        /// Grows the tree, preserving the illusion that all nodes have already
        /// been read.
        /// </summary>
        private void tvFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode node = e.Node;
            TreeNodeCollection children = node.Nodes;
			// Only a node still holding the lone placeholder is loaded. Later expands reuse the
			// children already present.
			if ((1 == children.Count) && (UndeterminedChildren == children[0].Text))
            {
				children.RemoveAt(0);
                populateChildren(node);
            }

            // A folder with no subfolders keeps the closed image.
            if (node.Nodes.Count > 0)
            {
                node.ImageIndex = FOLDER_OPENED;
                node.SelectedImageIndex = FOLDER_OPENED;
            }
        }
        private void tvFolders_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode node = e.Node;
            lblPath.Text = node != null ? getFolderName(node) : NoPathSelected;
            // Select stays disabled when the node yields no path, such as the computer node.
            btnSelect.Enabled = (NoPathSelected != lblPath.Text) && (0 < lblPath.Text.Length);
        }
        private void tvFolders_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            e.Node.ImageIndex = FOLDER_CLOSED;
            e.Node.SelectedImageIndex = FOLDER_CLOSED;
        }
        private void btnSelect_Click(object sender, EventArgs e)
        {
            // On a modal form, setting DialogResult closes it.
            DialogResult = DialogResult.OK;
            // Close() not necessary
        }
        private void tvFolders_DoubleClick(object sender, EventArgs e)
        {
            btnSelect.PerformClick();
        }
    }

}
