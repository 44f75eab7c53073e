/*
 * Adds an info icon and hover tooltips to the grid view's "Version" and "Alias" columns.
 * CustomDrawCell paints the icon at the right edge of each qualifying cell. MouseMove hit-tests
 * the same area and, when the pointer enters it on a new row, fills toolTipData and shows a
 * WinForms ToolTip. Version tooltips are owner-drawn with one status icon per feature line, while
 * Alias tooltips are plain text. toolTipRow and toolTipData are shared by these handlers and are
 * reset when the pointer leaves the icon area or the grid.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid;
using System;
using System.Linq;
using System.Text;

using qualelia.Utilities.Discovery;
using qualelia.Utilities.Interfaces;

namespace qualelia.Utilities.Forms.ServerSelection
{
    internal class TooltipManager
    {
        GridView gridView;
        /// <summary>
        /// Handle of the row whose tooltip is shown, or -1 when none is; no new tooltip is built
        /// while the pointer stays on this row.
        /// </summary>
        int toolTipRow;
        /// <summary>
        /// One entry per tooltip line: key -1 means no icon, 0 feature missing, 1 version differs,
        /// and 2 feature matches.
        /// </summary>
        List<KeyValuePair<int, string>> toolTipData;

        private const int tooltipImageSize = 12;
        private ToolTip toolTip;
        private Image infoImage;
        private Image checkmarkImageSmall;
        private Image errorImageSmall;
        private Image warningImageSmall;

        /// <summary>
        /// Hooks the grid's events at once, so the manager is active as soon as it exists. The
        /// tooltip waits 500 ms before showing, and its Draw handler is only used when OwnerDraw is
        /// switched on for Version tooltips.
        /// </summary>
        public TooltipManager(GridView gridView)
        {
            this.gridView = gridView;
            gridView.MouseMove += gridView_MouseMove;
            gridView.CustomDrawCell += this.gridView_CustomDrawCell;
            gridView.GridControl.MouseLeave += gridControl_MouseLeave;

            toolTipRow = -1;
            toolTipData = new List<KeyValuePair<int, string>>();

            infoImage = qualelia.Icons.Gui.Standard.Images.Info(16);
            errorImageSmall = qualelia.Icons.Gui.Standard.Images.Error(tooltipImageSize, MiraToScalingModes.NoScaling);
            checkmarkImageSmall = qualelia.Icons.Gui.All.Images.CheckmarkGreen(tooltipImageSize, MiraToScalingModes.NoScaling);
            warningImageSmall = qualelia.Icons.Gui.Standard.Images.Warning(tooltipImageSize, MiraToScalingModes.NoScaling);

            toolTip = new ToolTip();
            toolTip.AutoPopDelay = 0;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 0;
            toolTip.UseAnimation = false;
            toolTip.UseFading = false;
            toolTip.Draw += this.toolTip_Draw_VersionColumn;
            toolTip.BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// Releases the four images and the tooltip created in the constructor.
        /// </summary>
        public void Dispose()
        {
            infoImage?.Dispose();
            checkmarkImageSmall?.Dispose();
            errorImageSmall?.Dispose();
            warningImageSmall?.Dispose();

            toolTip?.Dispose();
        }

        //works for both a ServerItemDiscovery in parent grid and IServerItemViewObject in child grid
        private ServerItemBase GetItem(int rowHandle)
        {
            var rowObject = gridView.GetRow(rowHandle);

            if (rowObject is ServerItemBase item)
                return item;
            else if (rowObject is IServerItemViewObject viewObject)
                return viewObject.Item;

            // Any other row object gives null, and the callers then draw and show nothing.
            return null;
        }

        /// <summary>
        /// Appends to toolTipData, which the caller clears first. For Version, the column Tag must
        /// hold the required feature list; each required feature is looked up among the server's
        /// features by Tag and rated 0 when absent, 1 when its Version differs and 2 when equal.
        /// Example: required A v2 and B v1, with the server having only A v1, gives [(1, A), (0,
        /// B)].
        /// </summary>
        private void BuildTooltip(GridColumn col, ServerItemBase item)
        {
            if (col.FieldName == "Version")
            {
                var itemDiscovery = item as ServerItemDiscovery;
                if (itemDiscovery != null)
                {
                    if (col.Tag is List<Feature> features)
                        foreach (var checkFeature in features)
                        {
                            var installedFeature = itemDiscovery.Features.Find(f => f.Tag == checkFeature.Tag);
                            int featureState = installedFeature == null ? 0 : (installedFeature.Version != checkFeature.Version ? 1 : 2);
                            toolTipData.Add(new KeyValuePair<int, string>(featureState, checkFeature.Text));
                        }
                }
            }
            else if (col.FieldName == "Alias")
            {
                // Location and the wrapped description form one entry with key -1, so no icon is
                // drawn; nothing is added when both are empty.
                var sb = new StringBuilder();
                if (!string.IsNullOrEmpty(item.Location))
                    sb.AppendLine(Properties.Resources.Location + ": " + item.Location);
                if (!string.IsNullOrEmpty(item.Description))
                {
                    var description = TextWrapper.WrapText(item.Description, 80);
                    sb.AppendLine(Properties.Resources.Description + ": " + description);
                }
                if (sb.Length > 0)
                    toolTipData.Add(new KeyValuePair<int, string>(-1, sb.ToString()));
            }
        }

        /// <summary>
        /// Decides both painting and hover detection: Version needs a feature list in the column
        /// Tag, a discovery item and non-empty required and installed lists, while Alias needs any
        /// metadata.
        /// </summary>
        private bool ShowInfoIcon(GridColumn col, ServerItemBase item)
        {
            if (col.FieldName == "Version")
            {
                if (col.Tag is List<Feature> features)
                {
                    var itemDiscovery = item as ServerItemDiscovery;
                    if (itemDiscovery != null)
                        return features.Count > 0 && itemDiscovery.Features.Count > 0;
                }
            }
            else if (col.FieldName == "Alias")
            {
                return item.HasMetadata;
            }
            return false;
        }

        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (gridView.IsDataRow(e.RowHandle))
            {
                var item = GetItem(e.RowHandle);
                if (item != null && ShowInfoIcon(e.Column, item))
                {
                    // The icon is square, no taller than the cell, aligned to the right edge and
                    // centred vertically. Example: a 20-pixel-high cell and a 16-pixel image give
                    // a 16×16 rectangle starting 2 pixels below the cell top.
                    int iconSize = Math.Min(e.Bounds.Height, infoImage.Height);
                    int width = iconSize, height = iconSize;
                    int x = e.Bounds.Right - width;
                    int y = e.Bounds.Top + (e.Bounds.Height - height) / 2;
                    var rect = new Rectangle(x, y, width, height);
                    e.Graphics.DrawImage(infoImage, rect);
                    return;
                }
            }
        }

        private void gridView_MouseMove(object sender, MouseEventArgs e)
        {
            bool reset = true;
            GridHitInfo hitInfo = gridView.CalcHitInfo(e.Location);
            if (hitInfo.InDataRow)
            {
                var item = GetItem(hitInfo.RowHandle);
                if (item != null && ShowInfoIcon(hitInfo.Column, item))
                {
                    GridCellInfo cell = ((GridViewInfo)gridView.GetViewInfo()).GetGridCellInfo(hitInfo.RowHandle, hitInfo.Column);
                    // The hot zone is the image width plus 2 pixels, measured from the cell's
                    // right edge and clamped at 0; anywhere else resets the tooltip.
                    if (e.Location.X >= Math.Max(0, cell.Bounds.Right - infoImage.Width - 2))
                    {
                        reset = false;
                        // Content is built and shown only when the hovered row changes; further
                        // moves over the same row keep the current tooltip.
                        if (hitInfo.RowHandle != toolTipRow)
                        {
                            toolTipRow = hitInfo.RowHandle;
                            toolTipData.Clear();
                            this.BuildTooltip(hitInfo.Column, item);
                            if (toolTipData.Count > 0)
                            {
                                // Version lines get a "____" prefix that widens the text the
                                // tooltip is sized from, while the draw handler paints only the
                                // value, shifted right past the icon.
                                bool drawByUs = hitInfo.Column.FieldName == "Version";
                                var sb = new StringBuilder();
                                foreach (var data in toolTipData)
                                    sb.AppendLine((drawByUs ? "____" : string.Empty) + data.Value);
                                    
                                string toolTipString = sb.ToString();
                                var toolTipLocation = gridView.GridControl.PointToClient(Cursor.Position);
                                toolTip.OwnerDraw = drawByUs;
                                // Placed 40 pixels left of the pointer and 2 pixels below the
                                // hovered cell, in grid control coordinates.
                                toolTip.Show(toolTipString, gridView.GridControl, x: toolTipLocation.X - 40, y: cell.Bounds.Bottom + 2);
                            }
                        }
                    }
                }
            }
            if (reset)
            {
                // Hides only while a tooltip is recorded; setting toolTipRow to -1 lets the next
                // hover on any row rebuild it.
                if (toolTipRow >= 0)
                {
                    toolTip.Hide(gridView.GridControl);
                    hitInfo.Column = null;
                    toolTipRow = -1;
                }
            }

        }

        private void gridControl_MouseLeave(object sender, EventArgs e)
        {
            // Clearing toolTipRow makes re-entering the same row show the tooltip again.
            toolTipRow = -1;
            toolTip.Hide(gridView.GridControl);
        }

        private void toolTip_Draw_VersionColumn(object sender, DrawToolTipEventArgs e)
        {
            // Returning on an empty list also keeps the per-line height below from dividing by
            // zero.
            if (toolTipData.Count == 0)
                return;
            e.DrawBackground();
            e.DrawBorder();
            float position = e.Bounds.Y;
            int x = e.Bounds.X + 2;
            // The bounds height is split evenly between the lines, so line i starts at Bounds.Y
            // plus i times this height.
            float height = (float)e.Bounds.Height / toolTipData.Count;
            using (var brush = new SolidBrush(SystemColors.InfoText))
                for (int i = 0; i < toolTipData.Count; i++)
                {
                    Image image;
                    if (toolTipData[i].Key < 0)
                        image = null;
                    else if (toolTipData[i].Key == 0)
                        image = errorImageSmall;
                    else if (toolTipData[i].Key == 1)
                        image = warningImageSmall;
                    else
                        image = checkmarkImageSmall;

                    // Text moves right by the icon width plus 6 pixels; a line without an icon
                    // starts at the 2-pixel left padding.
                    int additionalOffset = image != null ? image.Width + 2 * 3 : 0;
                    e.Graphics.DrawString(toolTipData[i].Value, e.Font, brush, x + additionalOffset, position);
                    if (image != null)
                    {
                        // draw image manually because DX would zoom it out to fit font height (which probably looks better)
                        float y = (e.Font.Height - image.Height) * 0.66f; //de facto offset (hardcoded 0.66f because it looks better and the ToolTip bounding is strange anyways)
                        e.Graphics.DrawImageUnscaled(image, x, (int)(position + y));
                    }
                    position += height;
                }
        }
    }
}
