/*
 * A dialog that lets the user pick an image from one of three sources (built-in images, a file in
 * the database image directory, or a URL) and returns the choice as a single string. The combo box
 * index, the ImageSourceType value and the position in _imagePanels all mean the same source, so
 * switching the combo swaps the visible panel and revalidates it. Each panel's change events call
 * validatePanel, which sets the message label, enables OK and refreshes the preview. On OK, the
 * File source may copy the chosen file into the database image directory. SelectedImageFile then
 * reports a storage name, a bare file name or the URL text.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using Renlerio.MPC.WinApps.Common.Controls;
using Renlerio.RegexLib.Common;

namespace Renlerio.MPC.WinApps.Common.Forms
{
    public sealed partial class ImageChooserForm : Form
    {
        #region Constants

        /// <summary>
        /// Subfolder name looked up under the assembly folder and under the Program Files fallback
        /// by getAppImageDir.
        /// </summary>
        private const string _builtInImageSubdir = "Images";

        /// <summary>
        /// Semicolon-separated pattern list used both as the dialog filter's shown text and as its
        /// match pattern.
        /// </summary>
        private const string _imageFilespec = "*.png;*.gif;*.jpg;*.jpeg";

        #endregion

        #region Data Members

        /// <summary>
        /// Indexed by (int)ImageSourceType, so the order BuiltIn, File, Url must match the enum
        /// values and the combo box items.
        /// </summary>
        private readonly Panel[] _imagePanels;

        /// <summary>
        /// Defaults to BuiltIn (0) unless the SelectedImageFile setter picks another source; OnLoad
        /// applies it to the combo box.
        /// </summary>
        private ImageSourceType _initialImageSourceType;

        /// <summary>
        /// Null when neither candidate Images folder exists, which makes the BuiltIn source always
        /// invalid.
        /// </summary>
        private readonly string _builtInImageDir;

        /// <summary>
        /// Null means no database was given; OnLoad then disables the file box and validatePanel
        /// rejects the File source.
        /// </summary>
        private string _mpcImageDir;

        /// <summary>
        /// Supplies the preview's background colour and tiling whenever a new image location is
        /// shown.
        /// </summary>
        private readonly BackgroundImageParams _builtInBgImageParams;

        // A string containing the name and extension in the File tab.
        private string _imageFile;

        /// <summary>
        /// Shared by all instances; used both to classify a preset value in the SelectedImageFile
        /// setter and to check URL-panel input.
        /// </summary>
        private static readonly Regex _urlRe = new RegFullUrl();

        #endregion


        /// <summary>
        /// Builds the dialog with default preview settings, an empty background colour and no
        /// tiling, by chaining to the full constructor.
        /// </summary>
        public ImageChooserForm(ImagePurpose imagePurpose, string dbImageDirectory)
            : this(imagePurpose, dbImageDirectory, new BackgroundImageParams())
        {
            _builtInImageDir = getAppImageDir();
        }

        /// <summary>
        /// Initializes a new form of type <see cref="ImageChooserForm"/>. By default there is no UI for selecting a background icon and the button 
        /// text is "OK", this form is the one you need if you also want to specify these parameters.
        /// </summary>
        public ImageChooserForm(ImagePurpose imagePurpose, string dbImageDirectory, BackgroundImageParams builtInBgImageParams)
        {
            // Must run first, because every line after it uses designer-created controls.
            InitializeComponent();

            // Tells the built-in list which purpose it serves; the "ToolbarLink" value set in the
            // designer is overwritten here.
            lvwBuiltinFiles.ImagePurpose = imagePurpose;

            _builtInBgImageParams = builtInBgImageParams;
            _builtInImageDir = getAppImageDir();
            _mpcImageDir = dbImageDirectory;

            // Captures all three panels before setPanel removes them from the split container, so
            // they can be re-added later.
            _imagePanels = new[] { BuiltinImagePanel, FileImagePanel, UrlImagePanel };
            initPanels();
            setMessage(string.Empty, false);
        }

        /// <summary>
        /// Chooses the starting panel only once the form is loading, after the constructor and any
        /// SelectedImageFile assignment have run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without a database image directory there is nowhere to resolve or copy a file, so
            // the file box is disabled.
            txtFile.Enabled = (_mpcImageDir != null);

            //// Calling this before OnLoad causes the UpdateImagePreview to crash b/c all the controls have not been initialized.
            cboImageType.SelectedIndex = (int) _initialImageSourceType;
        }

        //*------------------------------------------*//
        //*          PUBLIC PROPERTIES               *//
        //*------------------------------------------*//
        #region Public Properties

        public ImageSourceType SelectedImageSourceType { get; private set; }

        /// <summary>
        /// Returns a value shaped by the source: a built-in storage name, a bare file name such as
        /// "logo.png", or the raw URL text.
        /// </summary>
        public string SelectedImageFile
        {
            get
            {
                // Switches on SelectedImageSourceType, which only btnOk_Click sets; before OK is
                // accepted it is still BuiltIn (0).
                switch (SelectedImageSourceType)
                {
                    case ImageSourceType.BuiltIn:
                        var item = lvwBuiltinFiles.GetSelectedItem();
                        return item == null
                                   ? null
                                   // We want the base storage name (such as ":ToolbarLink:forward"), not the actual relative file path
                                   : item.StorageName;
                    // _imageFile is set only by checkImageFile, so this stays null until OK
                    // succeeds for a file.
                    case ImageSourceType.File:
                        return _imageFile;
                    case ImageSourceType.Url:
                        return txtUrl.Text;
                    default:
                        return null;
                }
            }
            // Infers the source from the value's shape. A leading ":" means built-in, a regex
            // match means URL, and anything else is a file. A null or empty value changes nothing.
            set
            {
                var val = value;

                if (!string.IsNullOrEmpty(val))
                {
                    if (val.StartsWith(":"))
                    {
                        _initialImageSourceType = ImageSourceType.BuiltIn;
                        lvwBuiltinFiles.SelectFile(val);
                    }
                    else if (isValidUrl(val))
                    {
                        _initialImageSourceType = ImageSourceType.Url;
                        txtUrl.Text = val;
                    }
                    else
                    {
                        _initialImageSourceType = ImageSourceType.File;
                        // Setting Text raises TextChanged, which runs validatePanel(File)
                        // immediately.
                        txtFile.Text = val;
                    }
                }
            }
        }

        #endregion

        //*------------------------------------------*//
        //*             PRIVATE METHODS              *//
        //*------------------------------------------*//
        #region Private Methods

        private static string getAppImageDir()
        {
            // Tries the Images folder beside the executing assembly, then the Images folder under
            // %PROGRAMFILES%\Renlerio\DesignCenter, and returns null if neither exists.
            string path = null;
            var assemblyDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (assemblyDir != null)
            {
                path = Path.Combine(assemblyDir, _builtInImageSubdir);
                if (!Directory.Exists(path))
                {
                    // Environment variables are expanded only after combining, so %PROGRAMFILES%
                    // is resolved in the full path.
                    path = Environment.ExpandEnvironmentVariables(Path.Combine(@"%PROGRAMFILES%\Renlerio\DesignCenter", _builtInImageSubdir));
                    if (!Directory.Exists(path))
                    {
                        path = null;
                    }
                }
            }
            return path;
        }

        private void initPanels()
        {
            // Fills the built-in list from _builtInImageDir, which may be null.
            lvwBuiltinFiles.InitFileList(_builtInImageDir);
        }

        private static bool isValidUrl(string url)
        {
            return _urlRe.IsMatch(url);
        }

        private void setPanel(ImageSourceType imageSourceType)
        {
            // Panel1 starts with all three designer panels; each one is hidden as it is removed,
            // so none stays visible after being detached.
            var controlCollection = contents.Panel1.Controls;

            // Remove any existing image panels
            while (controlCollection.Count > 0)
            {
                var lastIdx = controlCollection.Count - 1;
                controlCollection[lastIdx].Visible = false;
                controlCollection.RemoveAt(lastIdx);
            }

            // Validation runs before the new panel is attached, so the message, OK state and
            // preview are current when it appears.
            validatePanel(imageSourceType);

            // The cast relies on the enum values matching _imagePanels positions, for example Url
            // (2) → UrlImagePanel.
            var newImagePanel = _imagePanels[(int)imageSourceType];
            // This also sets the parent
            controlCollection.Add(newImagePanel);
            newImagePanel.Dock = DockStyle.Fill;
            newImagePanel.Visible = true;
        }

        /// <summary>
        /// Checks one source, shows a message (an item description or an error), enables OK only
        /// when the source is valid, refreshes the preview and returns the validity.
        /// </summary>
        private bool validatePanel(ImageSourceType imageSourceType)
        {
            // Set it to valid by default
            var isImageSourceValid = true;
            // Hold the image path for the preview...
            string possibleImagePath = null;
            //... and the message text, so we don't show the message in settings page, only the actual selection dialog.
            var msg = string.Empty;
            setMessage(msg, false);

            switch (imageSourceType)
            {
                case ImageSourceType.BuiltIn:
                    // Assigns and tests in one step: isImageSourceValid holds whether the built-in
                    // folder was found.
                    if (isImageSourceValid = _builtInImageDir != null)
                    {
                        var item = lvwBuiltinFiles.GetSelectedItem();
                        if (isImageSourceValid = item != null)
                        {
                            possibleImagePath = item.FilePath;
                            msg = item.Description;
                        }
                        else
                        {
                            msg = "Please select an image.";
                        }
                    }
                    else
                    {
                        msg = "Built-in images not found; select a different image type.";
                    }
                    break;
                case ImageSourceType.File:
                    if (isImageSourceValid = _mpcImageDir != null)
                    {
                        // A name with no directory part is resolved against the database image
                        // directory. For example, "logo.png" with directory D:\Db\Images is
                        // checked as D:\Db\Images\logo.png.
                        possibleImagePath = txtFile.Text;
                        isImageSourceValid = !string.IsNullOrEmpty(possibleImagePath);
                        if (!isImageSourceValid)
                        {
                            msg = "File name may not be blank.";
                        }
                        else
                        {
                            // Check whether a path is included.
                            var path = Path.GetDirectoryName(possibleImagePath);
                            // If there's not part of a path, it's assumed to be in the MPC directory.
                            isImageSourceValid = string.IsNullOrEmpty(path)
                                                     ? File.Exists(possibleImagePath = Path.Combine(_mpcImageDir, possibleImagePath))
                                                     : File.Exists(possibleImagePath);
                            if (!isImageSourceValid)
                            {
                                msg = "The specified file does not exist.";
                            }
                        }
                    }
                    else
                    {
                        msg = "Database has not been specified.";
                    }

                    // Clearing the path keeps a missing or blank file out of the preview.
                    if (!isImageSourceValid)
                    {
                        possibleImagePath = null;
                    }

                    break;
                // Only the URL format is checked, not whether it can be fetched. This runs only on
                // Load Image, because typing in the URL box does not revalidate.
                case ImageSourceType.Url:
                    possibleImagePath = txtUrl.Text;
                    if (isImageSourceValid = !(string.IsNullOrEmpty(possibleImagePath)))
                    {
                        isImageSourceValid = isValidUrl(possibleImagePath);
                        if (!isImageSourceValid)
                        {
                            msg = "URL is not in a valid format.";
                        }
                    }
                    else
                    {
                        msg = "URL may not be blank.";
                    }

                    if (string.IsNullOrEmpty(possibleImagePath))
                    {
                        possibleImagePath = null;
                    }

                    break;
            }

            if (msg != null)
            {
                // A valid source shows its message in the neutral colour; an invalid one shows it
                // in red.
                setMessage(msg, !isImageSourceValid);
            }
            btnOk.Enabled = isImageSourceValid;
            updateImagePreview(possibleImagePath);
            return isImageSourceValid;
        }

        /// <summary>
        /// Shows an open-file dialog restricted to existing files and returns the chosen path, or
        /// null on cancel. With "Image" and the filespec, the filter becomes "Image files
        /// (*.png;*.gif;*.jpg;*.jpeg)|*.png;*.gif;*.jpg;*.jpeg".
        /// </summary>
        private static string browseForImage(string initialDir, string fileSpec, string fileSpecDesc)
        {
            string filename = null;

            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = string.Format("{0} files ({1})|{1}", fileSpecDesc, fileSpec),
                FilterIndex = 1,
                Title = "Locate Image File",
                Multiselect = false,
                CheckFileExists = true,
                InitialDirectory = initialDir
            };
                            
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                filename = fileDialog.FileName;
            }

            return filename;
        }

        private void cboImageType_SelectedIndexChanged(object sender, EventArgs e)
        {
            setPanel((ImageSourceType)cboImageType.SelectedIndex);
        }

        private void txtFile_Browse(object sender, EventArgs e)
        {
            var filename = browseForImage(_mpcImageDir, _imageFilespec, "Image");
            if (filename != null)
            {
                // Assigning the path triggers txtFile_TextChanged, which validates it and updates
                // the preview.
                txtFile.Text = filename;
            }
        }

        /// <summary>
        /// btnOk has no DialogResult in the designer, so the dialog closes only when this handler
        /// sets OK after validation passes.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            var isValid = true;
            // The accepted source is taken from the combo index at this moment and is what
            // SelectedImageFile reads from then on.
            SelectedImageSourceType = (ImageSourceType) cboImageType.SelectedIndex;

            // Needs extra processing for paths outside the application directory.
            if (SelectedImageSourceType == ImageSourceType.File)
            {
                isValid = checkImageFile();
            }

            if (isValid)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Ensures the chosen file sits in the database image directory and stores only its bare
        /// name in _imageFile. It returns false, keeping the dialog open, if the user declines a
        /// prompt or the copy fails.
        /// </summary>
        private bool checkImageFile()
        {
            var isValid = true;
            var filepath = txtFile.Text;
            var filename = Path.GetFileName(filepath);
            // A file already in the directory needs no copy; only its name is kept.
            if (isInMpcImageDir(filepath))
            {
                _imageFile = filename;
            }
            else
            {
                // Not in the MPC directory, need to ask if the user wants it copied.
                var result = MessageBox.Show("This image file must be copied into the image directory.\n\nContinue?", "Copy Image?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    bool doCopy = true;
                    string mpcDirImageFile = Path.Combine(_mpcImageDir, filename);
                    // When the full path already equals the target path, the file is not copied
                    // onto itself and only its name is kept.
                    if (filepath != mpcDirImageFile)
                    {
                        if (File.Exists(mpcDirImageFile))
                        {
                            // The overwrite prompt defaults to No (Button2), so pressing Enter
                            // keeps the existing file.
                            doCopy = (DialogResult.Yes == MessageBox.Show("The file \"" + filename +  "\" already exists in the image directory.\r\n\r\nOverwrite?", "Overwrite Image?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
                        }

                        if (doCopy)
                        {
                            try
                            {
                                // The overwrite flag is true because the user has already agreed
                                // to replace any existing file.
                                File.Copy(filepath, mpcDirImageFile, true);
                                _imageFile = filename;
                            }
                            catch (Exception ex)
                            {
                                // Make it so the user can't continue without changing the file
                                isValid = false;
                                MessageBox.Show(
                                    "Unable to copy the file. Please correct the error or select a different file and try again.\nA detailed error message is below:\n\n" + ex.Message,
                                    "Error Copying", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                    else
                    {
                        _imageFile = filename;
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        /// <summary>
        /// A null location clears the preview and resets its colour and tiling. A non-null location
        /// applies _builtInBgImageParams and loads the image.
        /// </summary>
        private void updateImagePreview(string imageLoc)
        {
            // Just use file path settings to set image
            var enabled = (imageLoc != null);
            picImagePreview.Enabled = enabled;
            if (enabled)
            {
                // An unchanged location is not reassigned, so repeated validations do not reload
                // the same image.
                if (picImagePreview.ImageLocation != imageLoc)
                {
                    // Color.Empty, the default from the short constructor, leaves the preview's
                    // current back colour as it is.
                    if (_builtInBgImageParams.BackgroundColor != Color.Empty)
                    {
                        picImagePreview.BackColor = _builtInBgImageParams.BackgroundColor;
                    }
                    picImagePreview.TileSetting = _builtInBgImageParams.TileSetting;
                    picImagePreview.ImageLocation = imageLoc;
                }
            }
            else
            {
                picImagePreview.BackColor = Color.Empty;
                picImagePreview.TileSetting = BackgroundImageRepeat.NoRepeat;
                picImagePreview.ImageLocation = null;
            }
        }

        /// <summary>
        /// True when the path has no directory part, or its directory equals _mpcImageDir ignoring
        /// case. For example, "D:\DB\IMAGES\a.png" matches "d:\db\images", but the comparison is
        /// textual, so a trailing separator on _mpcImageDir makes it fail.
        /// </summary>
        private bool isInMpcImageDir(string filepath)
        {
            var dir = Path.GetDirectoryName(filepath);
            return string.IsNullOrEmpty(dir) || (string.Compare(dir, _mpcImageDir, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        private void setMessage(string errorMsg, bool isError)
        {
            // Errors are shown in red; informational text, such as a built-in image's description,
            // uses a muted system colour.
            lblMsg.ForeColor = isError ? Color.Firebrick : SystemColors.ControlDarkDark;
            lblMsg.Text = errorMsg;
        }

        /// <summary>
        /// Each source's own change event revalidates only that source.
        /// </summary>
        private void lvwBuiltinFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            validatePanel(ImageSourceType.BuiltIn);
        }

        private void txtFile_TextChanged(object sender, EventArgs e)
        {
            validatePanel(ImageSourceType.File);
        }

        private void btnLoadFromUrl_Click(object sender, EventArgs e)
        {
            validatePanel(ImageSourceType.Url);
        }

        #endregion

        #region Inner Class

        /// <summary>
        /// Params for a background image dialog that allow specification of additional UI options as described.
        /// </summary>
        public sealed class BackgroundImageParams
        {
            #region Properties

            /// <summary>
            /// Gets or sets the background color. Assigned to the BackColor property of the form containing the preview image.
            /// </summary>
            public Color BackgroundColor { get; set; }

            /// <summary>
            /// Gets or sets the way the preview image tiles on the form.
            /// </summary>
            public BackgroundImageRepeat TileSetting { get; set; }

            #endregion

            #region Constructors

            /// <summary>
            /// Color.Empty with NoRepeat means the preview keeps its own back colour and does not
            /// tile.
            /// </summary>
            public BackgroundImageParams()
                : this(Color.Empty, BackgroundImageRepeat.NoRepeat)
            {
            }

            /// <summary>
            /// Initializes a new instance of type <see cref="BackgroundImageParams"/>.
            /// </summary>
            public BackgroundImageParams(Color backgroundColor, BackgroundImageRepeat tileSetting)
            {
                BackgroundColor = backgroundColor;
                TileSetting = tileSetting;
            }

            #endregion
        }

        /// <summary>
        /// The kinds of image source the dialog offers, in the order of the image type list.
        /// </summary>
        public enum ImageSourceType
        {
            /// <summary>
            /// These values double as combo box indexes and _imagePanels indexes, so reordering
            /// them changes which panel and label each value selects.
            /// </summary>
            BuiltIn = 0,
            File = 1,
            Url = 2
        }

        #endregion
    }
}
