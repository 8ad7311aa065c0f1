namespace Renlerio.MPC.WinApps.Common.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up the images of Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Renlerio.MPC.WinApps.Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap BooleanFalse01 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse01", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse02 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse02", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse03 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse03", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse04 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse04", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse05 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse05", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse06 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse06", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse07 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse07", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanFalse08 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanFalse08", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue01 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue01", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue02 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue02", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue03 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue03", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue04 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue04", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue05 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue05", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue06 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue06", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap BooleanTrue07 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BooleanTrue07", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap LoginNetSuite {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LoginNetSuite", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap LoginOffice365 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LoginOffice365", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap LoginSalesforce {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LoginSalesforce", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap LoginWindows {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LoginWindows", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap NotFound {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("NotFound", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap Preview {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Preview", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap iconCheckmark02 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("iconCheckmark02", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap iconDeleteSmall_Blue {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("iconDeleteSmall_Blue", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap iconNetSuite {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("iconNetSuite", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap iconSalesforce {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("iconSalesforce", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap pbbCyan {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pbbCyan", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap pbbGreen {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pbbGreen", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap pbbOrange {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pbbOrange", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap pbbTan {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pbbTan", resourceCulture))); }
        }

        internal static System.Drawing.Bitmap pbbYellow {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pbbYellow", resourceCulture))); }
        }
    }
}
