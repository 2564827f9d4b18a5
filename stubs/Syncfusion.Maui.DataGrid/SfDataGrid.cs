// Stand-in for the Syncfusion.Maui.DataGrid package: the grid is drawn as rows of Labels.
using System.Collections;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.DataGrid;

public enum ColumnWidthMode { None, Auto, Fill }

public enum AutoGenerateColumnsMode { None }

public class SfDataGrid : ContentView
{
    /// <summary>
    /// Only assigning a new ItemsSource redraws the grid; items added to or removed from the same
    /// collection are not followed, unlike the Syncfusion grid.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfDataGrid),
        propertyChanged: (b, o, n) => ((SfDataGrid)b).Render());

    object selected;

    public SfDataGrid()
    {
        View = new DataGridView(this);
        Columns.CollectionChanged += (s, e) => Render();
        UnboundRows.CollectionChanged += (s, e) => Render();
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public ObservableCollection<DataGridColumn> Columns { get; } = new();
    public ObservableCollection<DataGridUnboundRow> UnboundRows { get; } = new();
    public DataGridStyle DefaultStyle { get; set; } = new();
    public ColumnWidthMode ColumnWidthMode { get; set; }
    public AutoGenerateColumnsMode AutoGenerateColumnsMode { get; set; }
    public DataGridView View { get; }

    public event EventHandler<DataGridCellTappedEventArgs> CellTapped;
    public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;
    public event EventHandler<DataGridUnboundRowEventArgs> QueryUnboundRow;

    public void InvalidateUnboundRow(DataGridUnboundRow row, bool recalculate = false) => Render();

    internal void Render()
    {
        var rows = new VerticalStackLayout();
        int r = 0;
        rows.Add(Row(r++, Columns.Select(c => c.HeaderText), DefaultStyle.HeaderRowTextColor, null));
        foreach (var item in ItemsSource ?? Array.Empty<object>())
            rows.Add(Row(r++, Columns.Select(c => item.GetType().GetProperty(c.MappingName)?.GetValue(item)?.ToString()), DefaultStyle.RowTextColor, item));
        foreach (var unbound in UnboundRows)
        {
            var texts = new List<string>();
            for (int c = 0; c < Columns.Count; c++)
            {
                var e = new DataGridUnboundRowEventArgs { UnboundRow = unbound, RowColumnIndex = new RowColumnIndex(r, c) };
                QueryUnboundRow?.Invoke(this, e);
                texts.Add(e.Value?.ToString());
            }
            rows.Add(Row(r++, texts, DefaultStyle.UnboundRowTextColor, null));
        }
        Content = rows;
    }

    Grid Row(int rowIndex, IEnumerable<string> texts, Color color, object item)
    {
        var row = new Grid { ColumnSpacing = 10 };
        int c = 0;
        foreach (var text in texts)
        {
            var label = new Label { Text = text, TextColor = color };
            if (item != null)
            {
                var index = new RowColumnIndex(rowIndex, c);
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Tap(item, index);
                label.GestureRecognizers.Add(tap);
            }
            row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            row.Add(label, c++);
        }
        return row;
    }

    void Tap(object item, RowColumnIndex index)
    {
        var removed = selected == null ? new List<object>() : new List<object> { selected };
        selected = item;
        CellTapped?.Invoke(this, new DataGridCellTappedEventArgs { RowData = item, RowColumnIndex = index });
        SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs { AddedRows = new List<object> { item }, RemovedRows = removed });
    }
}

public class DataGridView
{
    readonly SfDataGrid grid;

    internal DataGridView(SfDataGrid grid) => this.grid = grid;

    public void Refresh() => grid.Render();
}

public class DataGridColumn : BindableObject
{
    public string HeaderText { get; set; }
    public string MappingName { get; set; }
    public ColumnWidthMode ColumnWidthMode { get; set; }
}

public class DataGridTextColumn : DataGridColumn { }

public class DataGridUnboundRow : BindableObject { }

public class DataGridStyle : BindableObject
{
    public Color HeaderRowTextColor { get; set; }
    public Color RowTextColor { get; set; }
    public Color UnboundRowTextColor { get; set; }
    public Color GroupSummaryRowTextColor { get; set; }
    public Color TableSummaryRowTextColor { get; set; }
}

public record struct RowColumnIndex(int RowIndex, int ColumnIndex);

public class DataGridCellTappedEventArgs : EventArgs
{
    public object RowData { get; init; }
    public RowColumnIndex RowColumnIndex { get; init; }
}

public class DataGridSelectionChangedEventArgs : EventArgs
{
    public IList<object> AddedRows { get; init; }
    public IList<object> RemovedRows { get; init; }
}

public class DataGridUnboundRowEventArgs : EventArgs
{
    public DataGridUnboundRow UnboundRow { get; init; }
    public RowColumnIndex RowColumnIndex { get; init; }
    public object Value { get; set; }
    public bool Handled { get; set; }
}
