/*
 * Holds a fixed list of three menu entries, each naming a page type. The constructor and
 * OpenPageCommand both go through OpenPage, which builds a new page of that type on every call, so
 * a page keeps no state between visits.
 */
using ZenvoLix.Models;
using ZenvoLix.Views;

namespace ZenvoLix
{
    /// <summary>
    /// The signed-in worker's menu; the chosen page shows as the detail, in its own navigation.
    /// </summary>
    public partial class AppFlyout : FlyoutPage
    {
        public List<FlyoutPageItem> MenuItems { get; } = new List<FlyoutPageItem>
        {
            new FlyoutPageItem { Title = "Transactions", TargetType = typeof(TransactionsPage), IsVisible = true },
            new FlyoutPageItem { Title = "Time Reports", TargetType = typeof(TimeReports), IsVisible = true },
            new FlyoutPageItem { Title = "Employees", TargetType = typeof(Employees), IsVisible = true },
        };

        public Command<FlyoutPageItem> OpenPageCommand { get; }

        public AppFlyout()
        {
            // This is set before InitializeComponent so that any XAML binding to it already sees
            // the command, because this getter-only property never raises a change notice
            // afterwards.
            OpenPageCommand = new Command<FlyoutPageItem>(OpenPage);
            InitializeComponent();
            OpenPage(MenuItems[0]);
        }

        private void OpenPage(FlyoutPageItem item)
        {
            Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
            // This closes the flyout so the new detail page is in view.
            IsPresented = false;
        }
    }
}
