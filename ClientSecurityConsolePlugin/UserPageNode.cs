using System;
using System.Linq;
using System.Windows.Input;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// User page node.
    /// </summary>
    public class UserPageNode : BasePageNode, IDisposable
    {
        /// <summary>
        /// Warning message for DAM not enabled.
        /// </summary>
        private DeviceAccessManagerNotificationMessage notEnabledWarningMessage;

        /// <summary>
        /// Error message for DAM not running.
        /// </summary>
        private DeviceAccessManagerNotificationMessage notRunningErrorMessage;

        /// <summary>
        /// Initializes a new instance of the UserPageNode class.
        /// </summary>
        public UserPageNode()
        {
            Utilities.Trace("TIMING: User page node constructor START");
            // Created before the page so the command exists for anything bound to the node when
            // the page builds.
            this.SetDefaultPolicy = new DeviceAccessManagerCommand(this.ExecuteSetDefaultPolicy, this.CanExecuteSetDefaultPolicy);

            UserPageViewModel viewModel = new UserPageViewModel(Factory);
            this.Page = new UserPage(viewModel);
            this.Description = Properties.Resources.ProductDescription;
            this.Tooltip = Properties.Resources.ProductDescription;
            this.FormalName = Properties.Resources.ProductName;
            this.FriendlyName = Properties.Resources.FriendlyName;
            this.UniqueId = "IXVEVO.DeviceAccessManager.UserPage";
            this.ScrollingMode = DigitalPersona.Application.SDK.Plugin.ScrollingMode.AutomaticBoth;
            this.HelpBookmark = "200";
            // Started during construction, before the notification messages below exist; anything
            // the timer triggers must not run before they are set.
            this.StartTimer();

            // build up our notification messages
            this.notEnabledWarningMessage = new DeviceAccessManagerNotificationMessage(
                Properties.Resources.InfoDamNotEnabled,
                DigitalPersona.Application.SDK.Plugin.SecurityLevel.Warning,
                null, 
                true);
            this.notRunningErrorMessage = new DeviceAccessManagerNotificationMessage(
                Properties.Resources.ErrorDamStopped,
                DigitalPersona.Application.SDK.Plugin.SecurityLevel.Error,
                null, 
                false);

            Utilities.Trace("TIMING: User page node constructor END");
        }

        /// <summary>
        /// Gets or sets the reset to default machine policy command.
        /// </summary>
        public ICommand SetDefaultPolicy { get; set; }

        /// <summary>
        /// Disposes of resources owned by this instance.
        /// </summary>
        /// <param name="disposeManaged">Whether the caller requests disposal of managed resources.</param>
        protected override void Dispose(bool disposeManaged)
        {
            // Page is used without a null check, so disposal assumes a page was assigned in the
            // constructor.
            UserPageViewModel viewModel = Page.DataContext as UserPageViewModel;
            // Statistics are reported only when the page was actually shown this session, so
            // sessions that never open it report nothing.
            if ((viewModel != null) && (viewModel.IsPageViewed))
            {
                // if the user has viewed the page in this session
                // let the usage object know to generate the statistics report.
                Utilities.Trace("STATS: Reporting stats for {0}", viewModel.GetType().ToString());
                viewModel.Usage.GenerateStatisticsReport(this.Factory.Runtime);
            }

            // Base disposal runs last so the report still has access to the factory runtime.
            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// Updates notifications.
        /// </summary>
        protected override void UpdateNotifications()
        {
            // add a notification message if the user page isn't active
            if (this.Page != null)
            {
                UserPageViewModel viewModel = this.Page.DataContext as UserPageViewModel;
                if (viewModel != null)
                {
                    // The list is rebuilt from scratch on every update, so each status shows at
                    // most one message and stale ones disappear.
                    this.Notifications.Clear();
                    if (viewModel.CurrentStatus == ProductStatus.Running)
                    {
                        this.Level = DigitalPersona.Application.SDK.Plugin.SecurityLevel.Normal;
                    }
                    else if (viewModel.CurrentStatus == ProductStatus.NotEnabled)
                    {
                        // we only notify the user that DAM is disabled when the plugin
                        // is loaded, because most users will want to leave it off if 
                        // they don't want to benefit from the feature.
                        // move the plugin to tab order 4 so that the user can turn DAM
                        // on right away.
                        if (this.notEnabledWarningMessage.IsEnabled)
                        {
                            this.Notifications.Add(notEnabledWarningMessage);
                            this.Level = DigitalPersona.Application.SDK.Plugin.SecurityLevel.Warning;
                        }
                        else
                        {
                            // With the warning turned off the node still drops to TertiaryAction
                            // instead of Normal, keeping the disabled state visible.
                            this.Level = DigitalPersona.Application.SDK.Plugin.SecurityLevel.TertiaryAction;
                        }
                    }
                    else
                    {
                        // we notify the user by moving to level error
                        this.Notifications.Add(notRunningErrorMessage);
                        this.Level = DigitalPersona.Application.SDK.Plugin.SecurityLevel.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">The command parameters.</param>
        /// <returns>A value indicating whether the command can execute.</returns>
        private bool CanExecuteSetDefaultPolicy(object parameter)
        {
            // Always available; the system page decides what the reset may do.
            return true;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">The command parameters.</param>
        private void ExecuteSetDefaultPolicy(object parameter)
        {
            // The cast result is not checked; a page without a UserPageViewModel throws at the
            // SelectPage call.
            UserPageViewModel viewModel = Page.DataContext as UserPageViewModel;
            SelectPageArgs selectPageArgs = new SelectPageArgs();
            // Must equal the UniqueId set in SystemPageNode, or navigation finds no page.
            selectPageArgs.Page = "IXVEVO.DeviceAccessManager.SystemPage";
            // The system page receives this string as a parameter to start the reset to the
            // default machine policy.
            selectPageArgs.Parameters = "ResetToDefaultMachinePolicy";
            viewModel.HostSite.SelectPage.Execute(selectPageArgs);
        }
    }
}
