/*
 * DataGrid style type with no overrides of its own.
 */
using Syncfusion.Maui.DataGrid;

namespace ZenvoLix.Styles
{
    internal class DarkTheme:Syncfusion.Maui.DataGrid.DataGridStyle
    {

    }
}
