namespace AntiSpamOutlookAddin {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the forms' images.
    /// </summary>
    internal class ImageResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AntiSpamOutlookAddin.ImageResource", typeof(ImageResource).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap cancel {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("cancel")));
            }
        }
        
        internal static global::System.Drawing.Bitmap copy {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("copy")));
            }
        }
        
        internal static global::System.Drawing.Bitmap left_arrow {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("left_arrow")));
            }
        }
        
        internal static global::System.Drawing.Bitmap loupe {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("loupe")));
            }
        }
        
        internal static global::System.Drawing.Bitmap open_in_browser {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("open_in_browser")));
            }
        }
    }
}
