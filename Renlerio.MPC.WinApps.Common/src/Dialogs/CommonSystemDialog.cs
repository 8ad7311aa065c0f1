/*
 * Static helpers that open standard Windows Forms dialogs: file open and save, a folder browser
 * for local or remote machines, and a directory object picker. Each call builds its dialog, shows
 * it modally against the given owner, disposes it, and returns the user's choice. On cancel, the
 * file dialogs return null, the directory picker returns an empty list, and the folder browser
 * returns the path it was given. The folder browser also returns that starting path after an
 * exception, which it reports through Msg instead of throwing. Both methods that take a Control
 * show a wait cursor on the owner while their dialog is open.
 */
using Renlerio.MPC.WinApps.Common.DirectoryObjectPicker;
using Renlerio.Windows.Wmi;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    public static class CommonSystemDialog
    {

        public static string BrowseForFileLocal(IWin32Window owner, string title, string initialDir)
        {
            // Uses an empty filter, filter index 0 and single selection.
            return BrowseForFileLocal(owner, title, initialDir, string.Empty, 0);
        }

        public static string BrowseForFileLocal(IWin32Window owner, string title, string initialDir, string filter, int filterIndex, bool multiselect = false)
        {

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Multiselect = multiselect;
                dlg.Filter = filter;
                dlg.FilterIndex = filterIndex;
                dlg.Title = title;
                dlg.InitialDirectory = initialDir;

                // With multiselect, every chosen path is joined with "|" (picking C:\a.txt and
                // C:\b.txt yields "C:\a.txt|C:\b.txt"), so callers must split on "|". Anything
                // other than OK yields null.
                return (dlg.ShowDialog(owner) == DialogResult.OK ? (multiselect ? string.Join("|", dlg.FileNames) : dlg.FileName) : null);

            }
        }

        public static string BrowseForFolderLocal(Control owner, string selectedPath)
        {
            return browseFolder(owner, selectedPath, null, null);
        }

        public static string BrowseForFolderLocal(Control owner, string selectedPath, string title)
        {
            return browseFolder(owner, selectedPath, null, title);
        }

        public static string BrowseForFolderRemote(Control owner, string selectedPath, string serverName)
        {
            return browseFolder(owner, selectedPath, serverName, null);
        }

        public static string BrowseForFolderRemote(Control owner, string selectedPath, string serverName, string title)
        {
            return browseFolder(owner, selectedPath, serverName, title);
        }

        [CLSCompliant(false)]
        public static List<DirectoryObject> BrowseActiveDirectory(Control owner, string targetComputer, ObjectTypes types, Locations locations, bool multiSelect)
        {
            // The same types and locations serve as both the allowed and the default sets.
            return BrowseActiveDirectory(owner, targetComputer, types, types, locations, locations, multiSelect);
        }

        [CLSCompliant(false)]
        public static List<DirectoryObject> BrowseActiveDirectory(Control owner, ObjectTypes types, Locations locations, bool multiSelect)
        {
            // An empty target computer is passed on to the picker dialog as its TargetComputer.
            return BrowseActiveDirectory(owner, string.Empty, types, types, locations, locations, multiSelect);
        }

        [CLSCompliant(false)]
        public static List<DirectoryObject> BrowseActiveDirectory(Control owner, string targetComputer, ObjectTypes allowedTypes, ObjectTypes defaultTypes, Locations allowedLocations, Locations defaultLocations, bool multiSelect)
        {
            List<DirectoryObject> selections = new List<DirectoryObject>();
            // The owner's cursor is saved here so the finally block can restore it even if
            // creating or showing the picker throws.
            Cursor curCursor = owner.Cursor;
            try
            {
                owner.Cursor = Cursors.WaitCursor;

                DirectoryObjectPickerDialog dlg = new DirectoryObjectPickerDialog()
                {
                    TargetComputer = targetComputer,

                    AllowedObjectTypes = allowedTypes,
                    DefaultObjectTypes = defaultTypes,

                    AllowedLocations = allowedLocations,
                    DefaultLocations = defaultLocations,
                    MultiSelect = multiSelect
                };

                // The using block on the already built dialog ensures it is disposed once
                // ShowDialog returns or throws.
                using (dlg)
                {
                    if (DialogResult.OK == dlg.ShowDialog(owner))
                    {
                        // Selections are copied only on OK, so a cancelled dialog returns an empty
                        // list, never null.
                        selections.AddRange(dlg.SelectedObjects);
                    }
                }
            }
            finally
            {
                owner.Cursor = curCursor;
            }

            return selections;
        }

        public static string BrowseForSaveTarget(IWin32Window owner, string title, string initialDir, string initialFileName, string filter, int filterIndex, string forcedExtension = null)
        {

            using (SaveFileDialog dlg = new SaveFileDialog())
            {

                // A blank or whitespace extension leaves AddExtension and DefaultExt at their
                // dialog defaults; otherwise the extension is appended when the typed name has
                // none.
                if (!string.IsNullOrWhiteSpace(forcedExtension))
                {
                    dlg.AddExtension = true;
                    dlg.DefaultExt = forcedExtension;
                }

                dlg.OverwritePrompt = true;
                dlg.ValidateNames = true;

                dlg.Filter = filter;
                dlg.FilterIndex = filterIndex;
                dlg.Title = title;
                dlg.InitialDirectory = initialDir;
                dlg.FileName = initialFileName;

                // Returns null unless the user confirms with OK.
                return (dlg.ShowDialog(owner) == DialogResult.OK ? dlg.FileName : null);

            }
        }

        private static string browseFolder(Control owner, string selectedPath, string serverName, string title)
        {
            // Starting from the caller's path means a cancelled dialog or a caught exception
            // returns the original selectedPath unchanged.
            string path = selectedPath;
            try
            {
                owner.Cursor = Cursors.WaitCursor;

                using (FolderBrowser dlg = new FolderBrowser())
                {
                    if (!string.IsNullOrEmpty(title))
                    {
                        dlg.Title = title;
                    }
                    // Restricts the browser to local drive types.
                    dlg.SetDriveFilter(new DriveTypes[] { DriveTypes.Local });

                    dlg.ShowRootComputer = true;

                    // With no server name, RootComputer keeps the dialog's default root.
                    if (!string.IsNullOrEmpty(serverName))
                    {
                        dlg.RootComputer = serverName;
                    }

                    dlg.Flags = FolderBrowserShowFlags.All;

                    dlg.SelectedPath = selectedPath;

                    if (DialogResult.OK == dlg.ShowDialog(owner))
                    {
                        path = dlg.SelectedPath;
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access failures get a permission hint appended to the exception text and are
                // shown as an information box rather than rethrown.
                MsgInfo mi = new MsgInfo
                {
                    Owner = owner,
                    Text = ex.Message + $"\n\nPlease double check your security permissions.\nYou must be an administrator to browse the folder structure.",
                    Caption = "Unable to Process Request",
                    Buttons = MsgButtons.OK,
                    Icon = MsgIcon.Asterisk
                };
                Msg.Show(mi);
            }
            catch (System.Exception ex)
            {
                // Any other exception is shown as an error box and swallowed, so the method still
                // returns the starting path.
                MsgInfo mi = new MsgInfo
                {
                    Owner = owner,
                    Text = "An unexpected error has occurred.\n\n" + ex.Message,
                    Caption = "Unexpected Error",
                    Buttons = MsgButtons.OK,
                    Icon = MsgIcon.Error
                };
                Msg.Show(mi);
            }
            finally
            {
                // Sets the default cursor rather than restoring the cursor the owner had before
                // the call.
                owner.Cursor = Cursors.Default;
            }
            return path;
        }

    }
}
