namespace EvleVio.Properties {
    using System;
    using System.Drawing;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up the images of the forms and controls.
    ///   The images are embedded as PNG files named EvleVio.Properties.Images.&lt;name&gt;.png.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Loads an embedded image; each call returns a new Bitmap.
        /// </summary>
        private static Bitmap GetBitmap(string name) {
            // GDI+ reads a stream-backed image lazily, so the image is copied before the stream closes.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("EvleVio.Properties.Images." + name + ".png"))
            using (var image = new Bitmap(stream)) {
                return new Bitmap(image);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap CyvovelLogoSmall {
            get {
                return GetBitmap("CyvovelLogoSmall");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x23_dis {
            get {
                return GetBitmap("butt_116x23_dis");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x23_hover {
            get {
                return GetBitmap("butt_116x23_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x23_normal {
            get {
                return GetBitmap("butt_116x23_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x23_pressed {
            get {
                return GetBitmap("butt_116x23_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x27_dis {
            get {
                return GetBitmap("butt_116x27_dis");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x27_hover {
            get {
                return GetBitmap("butt_116x27_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x27_normal {
            get {
                return GetBitmap("butt_116x27_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_116x27_pressed {
            get {
                return GetBitmap("butt_116x27_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x23_dis {
            get {
                return GetBitmap("butt_76x23_dis");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x23_hover {
            get {
                return GetBitmap("butt_76x23_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x23_normal {
            get {
                return GetBitmap("butt_76x23_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x23_pressed {
            get {
                return GetBitmap("butt_76x23_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x27_dis {
            get {
                return GetBitmap("butt_76x27_dis");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x27_hover {
            get {
                return GetBitmap("butt_76x27_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x27_normal {
            get {
                return GetBitmap("butt_76x27_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_76x27_pressed {
            get {
                return GetBitmap("butt_76x27_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x23_dis {
            get {
                return GetBitmap("butt_96x23_dis");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x23_hover {
            get {
                return GetBitmap("butt_96x23_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x23_normal {
            get {
                return GetBitmap("butt_96x23_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x23_pressed {
            get {
                return GetBitmap("butt_96x23_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x27_dis {
            get {
                return GetBitmap("butt_96x27_dis");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x27_hover {
            get {
                return GetBitmap("butt_96x27_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x27_normal {
            get {
                return GetBitmap("butt_96x27_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_96x27_pressed {
            get {
                return GetBitmap("butt_96x27_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_record_96x23_hover {
            get {
                return GetBitmap("butt_record_96x23_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_record_96x23_normal {
            get {
                return GetBitmap("butt_record_96x23_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap butt_record_96x23_pressed {
            get {
                return GetBitmap("butt_record_96x23_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap close_20x20_normal {
            get {
                return GetBitmap("close_20x20_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap close_20x20_over {
            get {
                return GetBitmap("close_20x20_over");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap close_20x20_pressed {
            get {
                return GetBitmap("close_20x20_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap collapse_20x20_normal {
            get {
                return GetBitmap("collapse_20x20_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap collapse_20x20_over {
            get {
                return GetBitmap("collapse_20x20_over");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap collapse_20x20_pressed {
            get {
                return GetBitmap("collapse_20x20_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap corner_bl_frame2_10x10 {
            get {
                return GetBitmap("corner_bl_frame2_10x10");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap corner_br_frame2_10x10 {
            get {
                return GetBitmap("corner_br_frame2_10x10");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap corner_tl_frame2_10x10 {
            get {
                return GetBitmap("corner_tl_frame2_10x10");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap corner_tr_frame2_10x10 {
            get {
                return GetBitmap("corner_tr_frame2_10x10");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_Brazil {
            get {
                return GetBitmap("flag_icon_Brazil");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_China {
            get {
                return GetBitmap("flag_icon_China");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_France {
            get {
                return GetBitmap("flag_icon_France");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_Germany {
            get {
                return GetBitmap("flag_icon_Germany");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_Japan {
            get {
                return GetBitmap("flag_icon_Japan");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_Russia {
            get {
                return GetBitmap("flag_icon_Russia");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_Spain {
            get {
                return GetBitmap("flag_icon_Spain");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_USA {
            get {
                return GetBitmap("flag_icon_USA");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap flag_icon_windows {
            get {
                return GetBitmap("flag_icon_windows");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap icon_only_disable {
            get {
                return GetBitmap("icon_only_disable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap icon_only_hover {
            get {
                return GetBitmap("icon_only_hover");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap icon_only_normal {
            get {
                return GetBitmap("icon_only_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap icon_only_pressed {
            get {
                return GetBitmap("icon_only_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap min_20x20_normal {
            get {
                return GetBitmap("min_20x20_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap min_20x20_over {
            get {
                return GetBitmap("min_20x20_over");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap min_20x20_pressed {
            get {
                return GetBitmap("min_20x20_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap pushpin_pressed {
            get {
                return GetBitmap("pushpin_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap settings_normal {
            get {
                return GetBitmap("settings_normal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap settings_over {
            get {
                return GetBitmap("settings_over");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap settings_pressed {
            get {
                return GetBitmap("settings_pressed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap top_win_holder_457x25 {
            get {
                return GetBitmap("top_win_holder_457x25");
            }
        }
    }
}
