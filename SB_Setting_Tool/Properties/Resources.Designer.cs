namespace SB_Setting_Tool.Properties {
    using System.Drawing;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SB_Setting_Tool.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static Bitmap _6X {
            get {
                object obj = ResourceManager.GetObject("_6X", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap B_COM_U_logo {
            get {
                object obj = ResourceManager.GetObject("B_COM_U_logo", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap BCOMONE {
            get {
                object obj = ResourceManager.GetObject("BCOMONE", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap caution_mark {
            get {
                object obj = ResourceManager.GetObject("caution_mark", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap caution_yellow {
            get {
                object obj = ResourceManager.GetObject("caution_yellow", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_cert {
            get {
                object obj = ResourceManager.GetObject("icon_cert", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_close {
            get {
                object obj = ResourceManager.GetObject("icon_close", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_config_black {
            get {
                object obj = ResourceManager.GetObject("icon_config_black", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_config_gray {
            get {
                object obj = ResourceManager.GetObject("icon_config_gray", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_connection_black {
            get {
                object obj = ResourceManager.GetObject("icon_connection_black", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_connection_gray {
            get {
                object obj = ResourceManager.GetObject("icon_connection_gray", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_help_black {
            get {
                object obj = ResourceManager.GetObject("icon_help_black", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_help_gray {
            get {
                object obj = ResourceManager.GetObject("icon_help_gray", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_hide {
            get {
                object obj = ResourceManager.GetObject("icon_hide", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_mail {
            get {
                object obj = ResourceManager.GetObject("icon_mail", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_national_english {
            get {
                object obj = ResourceManager.GetObject("icon_national_english", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_national_japan {
            get {
                object obj = ResourceManager.GetObject("icon_national_japan", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_release_black {
            get {
                object obj = ResourceManager.GetObject("icon_release_black", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_release_gray {
            get {
                object obj = ResourceManager.GetObject("icon_release_gray", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_send_log_fail {
            get {
                object obj = ResourceManager.GetObject("icon_send_log_fail", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_send_log_success {
            get {
                object obj = ResourceManager.GetObject("icon_send_log_success", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap icon_server {
            get {
                object obj = ResourceManager.GetObject("icon_server", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap info_mark {
            get {
                object obj = ResourceManager.GetObject("info_mark", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
        
        public static Bitmap quatavio_logo {
            get {
                object obj = ResourceManager.GetObject("quatavio_logo", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap quatavio_logo1 {
            get {
                object obj = ResourceManager.GetObject("quatavio_logo1", resourceCulture);
                return ((Bitmap)(obj));
            }
        }
    }
}
