using System;
using System.Windows.Threading;
using DigitalPersona.Application.SDK.Plugin;
using DigitalPersona.Application.SDK.Site;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Base of the plug-in's page nodes: owns the factory for its view model, hands the host's
    /// site to that view model and refreshes its notifications on a timer.
    /// </summary>
    public class BasePageNode : ConsoleNode, IDisposable
    {
        /// <summary>
        /// Notification refresh timer.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Initializes a new instance of the BasePageNode class.
        /// </summary>
        public BasePageNode()
        {
            this.Factory = new Factory();
        }

        /// <summary>
        /// Gets the factory that the node's view model is built from.
        /// </summary>
        protected IFactory Factory { get; private set; }

        /// <summary>
        /// Hands the host's site to the page's view model.
        /// </summary>
        /// <param name="site">The host's site.</param>
        public override void Initialize(IConsoleSite site)
        {
            BaseViewModel viewModel = this.Page.DataContext as BaseViewModel;
            if (viewModel != null)
            {
                viewModel.HostSite = site;
            }
        }

        /// <summary>
        /// Disposes of resources owned by this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of resources owned by this instance.
        /// </summary>
        /// <param name="disposeManaged">Whether the caller requests disposal of managed resources.</param>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (this.timer != null)
                {
                    this.timer.Stop();
                    this.timer = null;
                }

                IDisposable viewModel = this.Page == null ? null : this.Page.DataContext as IDisposable;
                if (viewModel != null)
                {
                    viewModel.Dispose();
                }

                this.Factory.Dispose();
            }
        }

        /// <summary>
        /// Starts refreshing the notifications every second. The ticks run on the dispatcher of
        /// the thread that starts the timer, so the first one comes after the constructor that
        /// started it has ended.
        /// </summary>
        protected void StartTimer()
        {
            this.timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            this.timer.Tick += (sender, e) => this.UpdateNotifications();
            this.timer.Start();
        }

        /// <summary>
        /// Updates the node's notifications and level.
        /// </summary>
        protected virtual void UpdateNotifications()
        {
        }
    }
}
