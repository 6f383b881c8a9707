namespace Client.Properties {
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Properties/Resources.resx 中的图标与图片
    /// </summary>
    internal class Resources {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("Client.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon XIAOLOGO1616 {
            get {
                return (Icon)ResourceManager.GetObject("XIAOLOGO1616");
            }
        }

        internal static Bitmap loginBackGround {
            get {
                return (Bitmap)ResourceManager.GetObject("loginBackGround");
            }
        }
    }
}
