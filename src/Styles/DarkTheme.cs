using Android.Net.Wifi.Aware;
using Android.Net.Wifi.Rtt;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.DataGrid;
using Syncfusion.Maui.GridCommon.LookAndFeel;

namespace ZenvoLix.Styles
{
    /// <summary>
    /// Has no members of its own, so it applies the default DataGridStyle.
    /// </summary>
    internal class DarkTheme:Syncfusion.Maui.DataGrid.DataGridStyle
    {

    }
}
