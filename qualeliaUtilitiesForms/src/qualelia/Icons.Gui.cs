/*
 * Gives fixed names to the embedded GUI images. Each method passes one resource name to
 * AssemblyStreamHelper and returns a newly loaded Image or Icon on every call. The nested classes
 * only group the names.
 */
namespace qualelia
{
    public static partial class Icons
    {
        public static partial class Gui
        {
            public static partial class All
            {
                public static partial class Images
                {
                    /// <summary>
                    /// The mode is fixed to NearestAvailableSize, so the size always goes to
                    /// ImageScaling and never to the centring path.
                    /// </summary>
                    public static System.Drawing.Image StarOrange(int size = 16)
                    {
                        return AssemblyStreamHelper.GetGuiImage("star_orange", size, MiraToScalingModes.NearestAvailableSize);
                    }

                    public static System.Drawing.Image Search(int size = 16)
                    {
                        return AssemblyStreamHelper.GetGuiImage("search", size, MiraToScalingModes.NearestAvailableSize);
                    }

                    /// <summary>
                    /// A caller can pass NoScaling here to get the image unscaled and centred on a
                    /// size-by-size canvas.
                    /// </summary>
                    public static System.Drawing.Image CheckmarkGreen(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        return AssemblyStreamHelper.GetGuiImage("checkmark_green", size, scalingMode);
                    }
                }

                public static partial class Ico
                {
                    /// <summary>
                    /// The icon is made from the image at its stored size; icons take no size
                    /// argument.
                    /// </summary>
                    public static System.Drawing.Icon CircleCrossFilledRed()
                    {
                        return AssemblyStreamHelper.GetGuiIcon("circle_cross_filled_red");
                    }
                }
            }

            public static partial class Standard
            {
                public static partial class Images
                {
                    public static System.Drawing.Image Info(int size = 16)
                    {
                        return AssemblyStreamHelper.GetGuiImage("info", size, MiraToScalingModes.NearestAvailableSize);
                    }

                    /// <summary>
                    /// Error and Warning let the caller choose the mode, while Info always uses
                    /// NearestAvailableSize.
                    /// </summary>
                    public static System.Drawing.Image Error(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        return AssemblyStreamHelper.GetGuiImage("error", size, scalingMode);
                    }

                    public static System.Drawing.Image Warning(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        return AssemblyStreamHelper.GetGuiImage("warning", size, scalingMode);
                    }
                }
            }
        }
    }
}
