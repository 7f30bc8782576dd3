using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Interaction logic for UserPage.xaml
    /// </summary>
    public partial class UserPage : Page
    {
        /// <summary>
        /// Policy change timer.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Initializes a new instance of the UserPage class.
        /// </summary>
        public UserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the UserPage class.
        /// </summary>
        /// <param name="viewModel">The page view model.</param>
        public UserPage(object viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Occurs on the timer tick.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            UserPageViewModel viewModel = this.DataContext as UserPageViewModel;
            if (viewModel != null)
            {
                // Ticks arrive on the UI thread, so the view model is called there.
                viewModel.CheckForPolicyChange();
            }
        }

        /// <summary>
        /// Occurs when the page is loaded.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Utilities.Trace("TIMING: User page loaded START");
            UserPageViewModel viewModel = this.DataContext as UserPageViewModel;
            if (viewModel != null)
            {
                viewModel.Load();
                viewModel.IsPageViewed = true;
            }

            // Loaded can fire more than once for the same page, so the null check keeps a single
            // timer and a single Tick subscription.
            if (this.timer == null)
            {
                this.timer = new DispatcherTimer();
                this.timer.Tick += new EventHandler(OnTimerTick);
                // Polls for policy changes once a second until the page unloads; loading the
                // page again starts a new timer.
                this.timer.Interval = new TimeSpan(0, 0, 1);
                this.timer.Start();
            }

            Utilities.Trace("TIMING: User page loaded END");
        }

        /// <summary>
        /// Occurs when the page is unloaded; stops polling for policy changes.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer = null;
            }
        }
    }
}
