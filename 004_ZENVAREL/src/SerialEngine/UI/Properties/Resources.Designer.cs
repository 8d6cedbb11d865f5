namespace ZENVAREL.SerialEngine.UI.Properties {
    
    
    /// <summary>
    ///   The windows part's strings and images, read from Resources.resx.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ZENVAREL.SerialEngine.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static System.Drawing.Bitmap ApplyConnection_All {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ApplyConnection_All", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap ApplyConnection_Current {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ApplyConnection_Current", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap ApplyConnection_Matching {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ApplyConnection_Matching", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Broadcast {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Broadcast", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connected {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connected", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connected24 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connected24", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connected32 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connected32", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connecting1 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connecting1", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connecting2 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connecting2", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connecting3 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connecting3", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Connecting4 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Connecting4", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Disconnected {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Disconnected", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Disconnected24 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Disconnected24", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Disconnected32 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Disconnected32", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_Connected {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_Connected", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_Connecting1 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_Connecting1", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_Connecting2 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_Connecting2", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_Connecting3 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_Connecting3", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_Connecting4 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_Connecting4", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_Disconnected {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_Disconnected", Culture)));
            }
        }
        
        internal static System.Drawing.Bitmap Labelled_SomeConnected {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Labelled_SomeConnected", Culture)));
            }
        }
        
        internal static string LoopbackDefault {
            get {
                return ResourceManager.GetString("LoopbackDefault", Culture);
            }
        }
        
        internal static string MergedSource_Default {
            get {
                return ResourceManager.GetString("MergedSource_Default", Culture);
            }
        }
        
        internal static System.Drawing.Bitmap Remove {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Remove", Culture)));
            }
        }
        
        internal static string RS232_Default {
            get {
                return ResourceManager.GetString("RS232_Default", Culture);
            }
        }
        
        internal static string RS232_Prefix {
            get {
                return ResourceManager.GetString("RS232_Prefix", Culture);
            }
        }
        
        internal static System.Drawing.Bitmap SomeConnected16 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SomeConnected16", Culture)));
            }
        }
        
        internal static string SRC_Connect {
            get {
                return ResourceManager.GetString("SRC_Connect", Culture);
            }
        }
        
        internal static string SRC_Connecting {
            get {
                return ResourceManager.GetString("SRC_Connecting", Culture);
            }
        }
        
        internal static string SRC_Disconnect {
            get {
                return ResourceManager.GetString("SRC_Disconnect", Culture);
            }
        }
        
        internal static string TCPClient_Default {
            get {
                return ResourceManager.GetString("TCPClient_Default", Culture);
            }
        }
        
        internal static string TCPServer_Default {
            get {
                return ResourceManager.GetString("TCPServer_Default", Culture);
            }
        }
        
        internal static string UDP_Default {
            get {
                return ResourceManager.GetString("UDP_Default", Culture);
            }
        }
        
        internal static System.Drawing.Bitmap USBConnection {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("USBConnection", Culture)));
            }
        }
        
        internal static string XBee_Default {
            get {
                return ResourceManager.GetString("XBee_Default", Culture);
            }
        }
    }
}
