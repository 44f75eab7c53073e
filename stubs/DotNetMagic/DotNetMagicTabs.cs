// Stand-in for the Crownwood DotNetMagic tab library, which is not available here. It holds only
// the TabControl and TabPage members that ControlServerPicker's designer sets, over Windows Forms'
// own TabControl; a page's Image is shown on its tab, and the look-and-feel settings are kept
// without effect. It is not the vendor's code.
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Common
{
    public enum VisualStyle { Plain }
}

namespace Crownwood.DotNetMagic.Controls
{
    public class TabControl : System.Windows.Forms.TabControl
    {
        public bool AllowCtrlTab { get; set; }
        public bool AllowDragReorder { get; set; }
        public bool BoldSelectedPage { get; set; }
        public bool IDE2005HeaderBorder { get; set; }
        public bool IDE2005PixelBorder { get; set; }
        public bool MediaPlayerDockSides { get; set; }
        public bool OfficeDockSides { get; set; }
        public bool PositionTop { get; set; } = true;
        public bool ShowDropSelect { get; set; }
        public Common.VisualStyle Style { get; set; }
        public bool TextTips { get; set; }

        internal void ShowImage(TabPage page)
        {
            if (ImageList == null)
                ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            ImageList.Images.Add(page.Image);
            page.ImageIndex = ImageList.Images.Count - 1;
        }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
        private Image image;

        /// <summary>
        /// Shown on the tab once the page is in its TabControl.
        /// </summary>
        public Image Image
        {
            get => image;
            set
            {
                image = value;
                (Parent as TabControl)?.ShowImage(this);
            }
        }

        public bool Selected
        {
            get => Parent is TabControl tabControl && tabControl.SelectedTab == this;
            set
            {
                if (value && Parent is TabControl tabControl)
                    tabControl.SelectedTab = this;
            }
        }

        public Color InactiveBackColor { get; set; }
        public Color InactiveTextBackColor { get; set; }
        public Color InactiveTextColor { get; set; }
        public Color SelectBackColor { get; set; }
        public Color SelectTextBackColor { get; set; }
        public Color SelectTextColor { get; set; }
    }
}
