// Stand-in for the DevExpress grid library (XtraGrid), which is not available here. It holds only
// the members that ControlServerList and TooltipManager call, over Windows Forms' own
// DataGridView: GridControl hosts the DataGridView, GridView fills it from the bound list in the
// order that SortInfo gives and raises the grid's events. It is not the vendor's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { Ascending }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False }

    public enum HorzAlignment { Near }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    public class AppearanceObject
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        internal readonly ToolStripMenuItem Item;

        public DXMenuItem(string caption, EventHandler click, Image image)
        {
            Item = new ToolStripMenuItem(caption, image, (sender, e) => click?.Invoke(this, e));
        }

        public bool Enabled { get => Item.Enabled; set => Item.Enabled = value; }

        public object Tag { get; set; }
    }

    public class DXMenuItemCollection
    {
        private readonly ContextMenuStrip menu;

        internal DXMenuItemCollection(ContextMenuStrip menu) => this.menu = menu;

        public void Add(DXMenuItem item) => menu.Items.Add(item.Item);
    }
}

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Custom }

    /// <summary>
    /// Hosts the DataGridView that the main view fills.
    /// </summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;

        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            VirtualMode = true,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoGenerateColumns = false,
        };

        private object dataSource;

        public GridControl()
        {
            Controls.Add(Grid);
        }

        public GridView MainView { get; set; }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                MainView?.RefreshData();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowFocus { get; set; } = true;
        public DefaultBoolean AllowMerge { get; set; }
    }

    public class GridColumn : Component
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public int Width { get; set; } = 75;
        public object Tag { get; set; }
        public ColumnSortMode SortMode { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        /// <summary>
        /// Nothing in GridView reads this, so a column's cell appearance has no effect here, unlike
        /// DevExpress, which paints the column's cells with it.
        /// </summary>
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
    }

    public class GridColumnSortInfo
    {
        /// <summary>
        /// Rows are sorted ascending, the one order that the callers ask for.
        /// </summary>
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
        }

        public GridColumn Column { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component
    {
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int focusedRowHandle)
        {
            FocusedRowHandle = focusedRowHandle;
        }

        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CustomColumnSortEventArgs : EventArgs
    {
        public object Value1 { get; internal set; }
        public object Value2 { get; internal set; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public Rectangle Bounds { get; internal set; }
        public Graphics Graphics { get; internal set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public bool InRow { get; internal set; }
        public bool InDataRow => InRow;
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; set; }
    }

    public class GridCellInfo
    {
        public Rectangle Bounds { get; internal set; }
    }

    public class GridViewInfo
    {
        private readonly GridView view;

        internal GridViewInfo(GridView view) => this.view = view;

        public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column) =>
            new GridCellInfo { Bounds = view.Grid.GetCellDisplayRectangle(view.Columns.IndexOf(column), rowHandle, false) };
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None }

    public class RowStyleEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public AppearanceObject Appearance { get; internal set; }
    }

    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    /// <summary>
    /// A row menu, disposed when it closes.
    /// </summary>
    public class GridViewMenu
    {
        private readonly ContextMenuStrip menu = new ContextMenuStrip { Name = nameof(GridViewMenu) };
        private readonly Control owner;

        internal GridViewMenu(Control owner)
        {
            this.owner = owner;
            Items = new DXMenuItemCollection(menu);
            menu.Closed += (s, e) => menu.Dispose();
        }

        public DXMenuItemCollection Items { get; }

        public void Show(Point point) => menu.Show(owner, point);
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public GridHitInfo HitInfo { get; internal set; }
        public GridViewMenu Menu { get; internal set; }
        public Point Point { get; internal set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class OptionsBehavior
    {
        public bool AutoPopulateColumns { get; set; }
        public bool Editable { get; set; }
        public bool KeepFocusedRowOnUpdate { get; set; }
    }

    public class OptionsCustomization
    {
        public bool AllowColumnMoving { get; set; }
        public bool AllowGroup { get; set; }
    }

    public class OptionsDetail
    {
        public bool AllowZoomDetail { get; set; }
        public bool EnableMasterViewMode { get; set; }
        public bool ShowDetailTabs { get; set; }
        public bool SmartDetailExpand { get; set; }
    }

    public class OptionsFilter
    {
        public bool AllowColumnMRUFilterList { get; set; }
        public bool AllowFilterEditor { get; set; }
        public bool AllowMRUFilterList { get; set; }
    }

    public class OptionsMenu
    {
        public bool EnableColumnMenu { get; set; }
        public bool EnableFooterMenu { get; set; }
        public bool EnableGroupPanelMenu { get; set; }
    }

    public class OptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; }
        public bool EnableAppearanceFocusedRow { get; set; }
        public bool EnableAppearanceHideSelection { get; set; }
        public bool UseIndicatorForSelection { get; set; }
    }

    public class OptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowDetailButtons { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowIndicator { get; set; }
        public DefaultBoolean ShowPreviewRowLines { get; set; }
    }

    /// <summary>
    /// A row handle is the row's position in the sorted view; GetRowHandle maps a list index to it.
    /// </summary>
    public class GridView : BaseView, ISupportInitialize
    {
        private GridControl gridControl;
        private List<int> order = new List<int>();
        private int focusedRowHandle = GridControl.InvalidRowHandle;

        public event RowStyleEventHandler RowStyle;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseMove;

        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
        public string Name { get; set; }
        /// <summary>
        /// Kept but never applied: every row of the bound list is shown, while DevExpress filters
        /// the view's rows by this criteria string.
        /// </summary>
        public string ActiveFilterString { get; set; } = string.Empty;
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        /// <summary>
        /// These option objects only store values that nothing in this stub reads, while DevExpress
        /// changes the view's behaviour and look by them.
        /// </summary>
        public OptionsBehavior OptionsBehavior { get; } = new OptionsBehavior();
        public OptionsCustomization OptionsCustomization { get; } = new OptionsCustomization();
        public OptionsDetail OptionsDetail { get; } = new OptionsDetail();
        public OptionsFilter OptionsFilter { get; } = new OptionsFilter();
        public OptionsMenu OptionsMenu { get; } = new OptionsMenu();
        public OptionsSelection OptionsSelection { get; } = new OptionsSelection();
        public OptionsView OptionsView { get; } = new OptionsView();

        internal DataGridView Grid => gridControl.Grid;

        private IList List => gridControl?.DataSource as IList;

        public GridControl GridControl
        {
            get => gridControl;
            set
            {
                gridControl = value;
                Grid.CellValueNeeded += (s, e) => e.Value = GetValue(GetRow(e.RowIndex), Columns[e.ColumnIndex]);
                Grid.RowPrePaint += (s, e) => ApplyRowStyle(e.RowIndex);
                Grid.CellPainting += Grid_CellPainting;
                Grid.CurrentCellChanged += (s, e) => { if (Grid.CurrentCell != null) FocusedRowHandle = Grid.CurrentCell.RowIndex; };
                Grid.Click += (s, e) => Click?.Invoke(this, e);
                Grid.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
                Grid.MouseMove += (s, e) => MouseMove?.Invoke(this, e);
                Grid.MouseUp += Grid_MouseUp;
            }
        }

        public void BeginInit() { }

        public void EndInit()
        {
            foreach (var column in Columns)
                Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = column.Name, HeaderText = column.Caption, Width = column.Width, SortMode = DataGridViewColumnSortMode.NotSortable });
        }

        public int FocusedRowHandle
        {
            get => focusedRowHandle;
            set
            {
                if (value == focusedRowHandle)
                    return;
                focusedRowHandle = value;
                if (IsDataRow(value) && Grid.ColumnCount > 0)
                    Grid.CurrentCell = Grid.Rows[value].Cells[0];
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(value));
            }
        }

        public object GetRow(int rowHandle) => IsDataRow(rowHandle) ? List[order[rowHandle]] : null;

        public int GetRowHandle(int dataSourceIndex)
        {
            int handle = order.IndexOf(dataSourceIndex);
            return handle >= 0 ? handle : GridControl.InvalidRowHandle;
        }

        public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < order.Count;

        public void RefreshData()
        {
            var list = List;
            order = list == null ? new List<int>() : Enumerable.Range(0, list.Count).OrderBy(i => list[i], Comparer<object>.Create(Compare)).ToList();
            Grid.RowCount = order.Count;
            // The focused handle is kept as a position, so after a re-sort it may point at a
            // different row; KeepFocusedRowOnUpdate is not read here, while DevExpress with it set
            // keeps the same data row focused.
            if (!IsDataRow(focusedRowHandle))
                FocusedRowHandle = order.Count > 0 ? 0 : GridControl.InvalidRowHandle;
            Grid.Invalidate();
        }

        public void RefreshRow(int rowHandle)
        {
            if (IsDataRow(rowHandle))
                Grid.InvalidateRow(rowHandle);
        }

        public GridHitInfo CalcHitInfo(Point point)
        {
            var hit = Grid.HitTest(point.X, point.Y);
            var info = new GridHitInfo { InRow = hit.Type == DataGridViewHitTestType.Cell && IsDataRow(hit.RowIndex) };
            if (info.InRow)
            {
                info.RowHandle = hit.RowIndex;
                info.Column = Columns[hit.ColumnIndex];
            }
            return info;
        }

        public GridViewInfo GetViewInfo() => new GridViewInfo(this);

        private int Compare(object row1, object row2)
        {
            foreach (var sortInfo in SortInfo)
            {
                var args = new CustomColumnSortEventArgs { Value1 = GetValue(row1, sortInfo.Column), Value2 = GetValue(row2, sortInfo.Column) };
                if (sortInfo.Column.SortMode == ColumnSortMode.Custom)
                    CustomColumnSort?.Invoke(this, args);
                int result = args.Handled ? args.Result : Comparer<object>.Default.Compare(args.Value1, args.Value2);
                if (result != 0)
                    return result;
            }
            return 0;
        }

        private static object GetValue(object row, GridColumn column) =>
            row?.GetType().GetProperty(column.FieldName)?.GetValue(row);

        /// <summary>
        /// The row's style is asked for each time the row is painted, and kept as its default cell
        /// style.
        /// </summary>
        private void ApplyRowStyle(int rowHandle)
        {
            // Only the two colours reach the row, here also as its selection colours; a handler's
            // TextOptions and Options are dropped, while DevExpress applies the appearance that
            // RowStyle handlers set.
            var appearance = new AppearanceObject { ForeColor = Grid.DefaultCellStyle.ForeColor, BackColor = Grid.DefaultCellStyle.BackColor };
            RowStyle?.Invoke(this, new RowStyleEventArgs { RowHandle = rowHandle, Appearance = appearance });
            var style = Grid.Rows[rowHandle].DefaultCellStyle;
            style.ForeColor = style.SelectionForeColor = appearance.ForeColor;
            style.BackColor = style.SelectionBackColor = appearance.BackColor;
        }

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            // The cell is painted in full before the handler runs, so a handler can only draw over
            // it; in DevExpress the handler runs first and can set Handled to replace the default
            // painting.
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.Focus);
            CustomDrawCell?.Invoke(this, new RowCellCustomDrawEventArgs { RowHandle = e.RowIndex, Column = Columns[e.ColumnIndex], Bounds = e.CellBounds, Graphics = e.Graphics });
            e.Handled = true;
        }

        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            var hitInfo = CalcHitInfo(e.Location);
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs { HitInfo = hitInfo, Menu = new GridViewMenu(Grid), Point = e.Location });
        }
    }
}
