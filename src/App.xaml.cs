using ZenvoLix.Classes;
using ZenvoLix.Helpers;
using ZenvoLix.Models;

namespace ZenvoLix
{
    public partial class App : Application
    {
        /// <summary>
        /// The API server; null and 0 keep UriBuilder's defaults.
        /// </summary>
        public static string Host { get; set; }
        public static int Port { get; set; }

        /// <summary>
        /// The worker signed in by face, or null at the kiosk.
        /// </summary>
        public static Employee User { get; set; }
        public static TORRONIXServerTime TORRONIXServerTime { get; set; }

        public App()
        {
            InitializeComponent();
            PermissionHelper.RequestPermissions();
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            return new Window(new AppShell());
        }
    }
}
