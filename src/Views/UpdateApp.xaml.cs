/*
 * Opens the app's store listing in the system browser as soon as the page is created.
 */
namespace ZenvoLix.Views
{
    public partial class UpdateApp : ContentPage
    {
        public UpdateApp()
        {
            InitializeComponent();

            Init();
        }

        private async void Init()
        {
            await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.bravario.zenvolix&hl=en_US");
        }
    }
}
