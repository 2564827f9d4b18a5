/*
 * Drives a kiosk-style home page that identifies a worker by face and then either clocks them in
 * or out or logs them in. The Login and ClockInOut commands set a static mode on FacialRecognition
 * and show its overlay. When that control raises OnFormClosed, LoginFaceFormClosed hides the
 * overlay, loads the worker's transactions for the current server day, and works out from the
 * latest In or Out entry whether they are clocked in. In clock mode it records the opposite entry
 * and shows the list for ten seconds; in login mode it stores the worker in App.User and swaps the
 * main page. A server-time timer feeds the displayed clock, and a version check runs at startup.
 */
using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.Classes;
using ZenvoLix.Constants;
using ZenvoLix.Controls;
using ZenvoLix.Helpers;
using ZenvoLix.Interfaces;
using ZenvoLix.Models;
using ZenvoLix.Views;
using Amazon.Rekognition;
using static ZenvoLix.Controls.FacialRecognition;

namespace ZenvoLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {

        private bool isRecognitionVisible;
        private bool isTransactionsVisible;
        public Command<string> LogInCommand { get; }
        public Command<string> ClockInOutCommand { get; }
        public Command TestTime { get; }

        public bool IsRecognitionVisible
        {
            get => isRecognitionVisible;
            set
            {
                isRecognitionVisible = value;
                OnPropertyChanged(nameof(IsRecognitionVisible));
            }
        }

        public bool IsTransactionsVisible
        {
            get => isTransactionsVisible;
            set
            {
                isTransactionsVisible = value;
                OnPropertyChanged(nameof(IsTransactionsVisible));
            }
        }
        private List<Models.Transaction> transactions;
        public List<Models.Transaction> Transactions
        {
            get => transactions;
            set
            {
                transactions = value;
                OnPropertyChanged(nameof(Transactions));
            }
        }

        private Models.Employee currentUser;
        public Models.Employee CurrentUser
        {
            get => currentUser;
            set
            {
                currentUser = value;
                OnPropertyChanged(nameof(CurrentUser));
            }
        }


        private string confirmationText;
        public string ConfirmationText
        {
            get => confirmationText;
            set
            {
                confirmationText = value;
                OnPropertyChanged(nameof(ConfirmationText));
            }
        }

        public string currentDateTime;
        public string CurrentDateTime
        {
            get => currentDateTime;
            set
            {
                currentDateTime = value;
                OnPropertyChanged(nameof(CurrentDateTime));
            }
        }

        private TransactionHelper transactionHelper { get; set; } = new TransactionHelper();
        private static AWSHelper AWSHelper = new AWSHelper();
        private static EmployeeHelper employeeHelper { get; set; } = new EmployeeHelper();
        public string Version { get; set; }

        public Home(IBackgroundTimerPlatform platform)
        {
            IsBusy = true;
            // The page is its own binding context. The commands below are get-only and raise no
            // change notification, so they must exist before InitializeComponent creates the XAML
            // bindings.
            BindingContext = this;
            CurrentUser = new Models.Employee();
            IsTransactionsVisible = false;


            // Both commands share one handler, and the string parameter from the view chooses the
            // mode.
            LogInCommand = new Command<string>(ShowRecognitionCommand);
            ClockInOutCommand = new Command<string>(ShowRecognitionCommand);
            // Replaces the app-wide server clock with one built on the platform timer, and each of
            // its ticks refreshes CurrentDateTime through TimerTick.
            App.TORRONIXServerTime = new TORRONIXServerTime(platform);
            App.TORRONIXServerTime.Tick += TimerTick;
            Version = $"Version: {AppInfo.VersionString}";
            InitializeComponent();
            // The event is static, so every recognition result arrives here, whichever command
            // opened the overlay.
            FacialRecognition.OnFormClosed += LoginFaceFormClosed;
            // IsBusy is cleared before the remote version arrives, so any update prompt appears
            // later over a usable page.
            CheckVersion(); // Check app is up to date
            IsBusy = false;
        }

        private async Task<List<ZenvoLix.Models.Transaction>> getTransactions()
        {
            // The range runs from midnight of the server day to the same clock time on the next
            // day.
            var array = await transactionHelper.GetEmployeeTransactions(CurrentUser.userId, App.TORRONIXServerTime.CurrentDateTime.Date, App.TORRONIXServerTime.CurrentDateTime.AddDays(1));
            // A null result gives an empty list, so a failed fetch never leaves an earlier worker's
            // rows to decide this worker's clock state.
            Transactions = array ?? new List<Models.Transaction>();
            return Transactions;
        }




        /// <summary>
        /// Sets the static mode, which FacialRecognition reports back as FormClosedEventArgs.State,
        /// and the bilingual prompt, then shows the overlay. Any other string keeps the previous
        /// mode and text but still opens the overlay.
        /// </summary>
        private void ShowRecognitionCommand(string type)
        {
            IsBusy = true;
            if (type == "ClockInOut")
            {
                Controls.FacialRecognition.type = Controls.FacialRecognition.FormClosedState.ClockInOut;
                ConfirmationText = "Fichar entrada/salida\nClock In/Out";
            }
            else if (type == "Login")
            {
                Controls.FacialRecognition.type = Controls.FacialRecognition.FormClosedState.Login;
                ConfirmationText = "Iniciar sesión\nLogin";
            }
            ShowRecognition(true);


            IsBusy = false;
        }



        async void ShowClockInOutTransactions(Models.Employee employee)
        {
            IsTransactionsVisible = true;
            // Unlike getTransactions, this range ends at the next midnight. A null result keeps
            // the list that getTransactions already loaded.
            var array = await transactionHelper.GetEmployeeTransactions(CurrentUser.userId, App.TORRONIXServerTime.CurrentDateTime.Date, App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(1));
            Transactions = array == null ? Transactions : array;
            // Not awaited, so the popup closes itself ten seconds later unless the close button
            // hid it first.
            HideClockInOutTransactions();
        }

        async void HideClockInOutTransactions()
        {
            await Task.Delay(10000);
            IsTransactionsVisible = false;
        }



        async void LoginFaceFormClosed(object sender, FormClosedEventArgs e)
        {
            // The overlay is hidden first for every outcome, including a cancelled scan.
            ShowRecognition(false);

            if (e.Employee != null)
            {
                CurrentUser = e.Employee;
                var recentEntryExitTransaction = (await getTransactions()).Where(t => t.TransactionTypeId == TransactionTypes.In || t.TransactionTypeId == TransactionTypes.Out).OrderByDescending(t => t.TransactionDateTime).FirstOrDefault();
                // A worker counts as clocked in only when their latest In/Out entry is In. With no
                // such entry, the null-conditional yields false. Example: In at 08:00 and Out at
                // 12:00 leave Out as the latest, so the value is false and the next scan records
                // In.
                currentUser.IsClockedIn = recentEntryExitTransaction?.TransactionTypeId == TransactionTypes.In;
            }

            switch (e.State)
            {
                case FormClosedState.ClockInOut:
                    // The entry added is the opposite of the state just derived, and it is stamped
                    // with server time rather than device time.
                    if (currentUser.IsClockedIn)
                    {
                        await transactionHelper.AddTransaction(e.Employee.userId.Value, TransactionTypes.Out, App.TORRONIXServerTime.CurrentDateTime);
                    }
                    else if (!currentUser.IsClockedIn)
                    {
                        await transactionHelper.AddTransaction(e.Employee.userId.Value, TransactionTypes.In, App.TORRONIXServerTime.CurrentDateTime);
                    }
                    ShowClockInOutTransactions(CurrentUser);
                    break;

                case FormClosedState.Login:
                    // Stores the worker app-wide and replaces the whole main page with the flyout
                    // shell instead of pushing a page.
                    App.User = e.Employee;
                    Application.Current.MainPage = new AppFlyout();
                    break;

                case FormClosedState.Cancel:
                    break;
                default:
                    break;
            }
        }


        public void ShowRecognition(bool showRecognition)
        {
            IsRecognitionVisible = showRecognition;
        }

        int LogoTaps = 0;
        /// <summary>
        /// The first tap opens a five-second window. Later taps only raise the count until the
        /// window resets it to zero.
        /// </summary>
        async void LogoTapped(object sender, TappedEventArgs e)
        {
            LogoTaps += 1;
            if (LogoTaps == 1)
            {
                StartTapTimer();
            }
        }

        void StartTapTimer()
        {
            // The delegate holds its pool thread for five seconds, then clears the count.
            Task.Factory.StartNew(async delegate
            {
                System.Threading.Thread.Sleep(5000);
                ResetTaps();
                return Task.CompletedTask;
            });
        }

        void ResetTaps()
        {
            LogoTaps = 0;
        }

        private async void ListFacesTapped(object sender, EventArgs e)
        {
            AWSHelper awsHelper = new AWSHelper();
            var users = await awsHelper.ListUsersInCollection();
            foreach (var user in users)
            {

            }
        }

        /// <summary>
        /// Called from the constructor without awaiting. Both version strings are compared part by
        /// part, so "1.10" is newer than "1.9".
        /// </summary>
        async Task CheckVersion()
        {
            var appSetting = (await ApiClient.Dispatch(new GetAppSettingRequest() { Name = "TAAppVersion" })).Content;

            // System.Version needs two to four numeric parts.
            var localVersion = System.Version.Parse(AppInfo.VersionString);
            var remoteVersion = System.Version.Parse(appSetting.Value);

            if (localVersion < remoteVersion)
            {
                // DisplayAlert returns true only for "Update now!". An equal or older remote
                // version never prompts.
                if (await DisplayAlert("Version", $"{remoteVersion} of the app is available", "Update now!", "No Thanks"))
                {
                    Navigation.PushAsync(new UpdateApp());
                }
            }
        }

        /// <summary>
        /// Lets the user close the popup before its ten-second timer does.
        /// </summary>
        private void OnClosePopupClicked(object sender, EventArgs e)
        {
            IsTransactionsVisible = false;
        }

        private void TimerTick(object sender, DateTime currentDateTime)
        {
            // Shows the tick one hour earlier, in 12-hour form. For example, 14:30:05 becomes
            // "01:30:05".
            CurrentDateTime = currentDateTime.AddHours(-1).ToString(@"hh\:mm\:ss");
        }
    }
}
