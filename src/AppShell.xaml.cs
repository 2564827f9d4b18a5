using Microsoft.Maui.Controls;

namespace ZenvoLix
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // Loads AppShell.xaml, which registers Home under route "MainPage".
            InitializeComponent();
        }
    }
}
