using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Interaction logic for SystemPage.xaml
    /// </summary>
    public partial class SystemPage : Page
    {
        /// <summary>
        /// Set while a declined unlimited duration is put back, so that is not taken as a change.
        /// </summary>
        private bool isRevertingDuration;

        /// <summary>
        /// Initializes a new instance of the SystemPage class.
        /// </summary>
        public SystemPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the SystemPage class.
        /// </summary>
        /// <param name="viewModel">The page view model.</param>
        public SystemPage(object viewModel)
        {
            // Assigned before InitializeComponent so the XAML bindings resolve against the view
            // model from the start.
            DataContext = viewModel;
            InitializeComponent();
        }

        //// Event binding handlers

        /// <summary>
        /// Occurs when user checks or unchecks a checkbox in the action grid.
        /// </summary>
        /// <param name="resourceChanged">The resource to change.</param>
        private void OnAccessChanged(AccessResource resourceChanged)
        {
            // A direct cast, unlike OnLoaded: these handlers assume the page was built with a
            // SystemPageViewModel and throw otherwise.
            SystemPageViewModel viewModel = (SystemPageViewModel)DataContext;
            // False marks an access toggle; OnDurationChanged passes true for the same resource
            // when only the duration changed.
            viewModel.ChangeAccess(resourceChanged, false);
        }

        /// <summary>
        /// Occurs when user changes duration in the combo box in the action grid.
        /// </summary>
        /// <param name="resourceChanged">The resource to change duration for.</param>
        private void OnDurationChanged(AccessResource resourceChanged)
        {
            SystemPageViewModel viewModel = (SystemPageViewModel)DataContext;
            viewModel.ChangeAccess(resourceChanged, true);
        }

        /// <summary>
        /// Occurs when the user presses the reset button for a user in the policy grid.
        /// </summary>
        /// <param name="userToReset">The user to reset.</param>
        private void OnResetUserPolicy(User userToReset)
        {
            SystemPageViewModel viewModel = (SystemPageViewModel)DataContext;
            viewModel.Reset.Execute(userToReset);
        }

        /// <summary>
        /// Occurs when user has changed the duration to a large length.
        /// </summary>
        /// <param name="sender">Control that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnLargeDurationSelected(object sender, CancelEventArgs e)
        {
            SystemPageViewModel viewModel = (SystemPageViewModel)DataContext;

            // returns true if user selects OK, false otherwise.
            e.Cancel = !viewModel.ConfirmLargeDuration();
        }

        //// Control event adapters

        /// <summary>
        /// Occurs when the user picks another access level for a class or device.
        /// </summary>
        /// <param name="sender">The access level combo box.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnAccessLevelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection made when the row is built is not a change.
            if (e.RemovedItems.Count > 0)
            {
                this.OnAccessChanged((AccessResource)((FrameworkElement)sender).DataContext);
            }
        }

        /// <summary>
        /// Occurs when the user picks another JITA duration; an unlimited duration is kept only
        /// once the user confirms it.
        /// </summary>
        /// <param name="sender">The duration combo box.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnDurationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox durations = (ComboBox)sender;
            if (this.isRevertingDuration || e.RemovedItems.Count == 0 || durations.SelectedValue == null)
            {
                return;
            }

            if ((int)durations.SelectedValue == 0)
            {
                CancelEventArgs confirmation = new CancelEventArgs();
                this.OnLargeDurationSelected(durations, confirmation);
                if (confirmation.Cancel)
                {
                    this.isRevertingDuration = true;
                    durations.SelectedItem = e.RemovedItems[0];
                    this.isRevertingDuration = false;
                    return;
                }
            }

            this.OnDurationChanged((AccessResource)durations.DataContext);
        }

        /// <summary>
        /// Occurs when the user presses the reset button of a user: the user becomes the current
        /// entity and is reset.
        /// </summary>
        /// <param name="sender">The reset button.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnResetClick(object sender, RoutedEventArgs e)
        {
            User user = (User)((FrameworkElement)sender).DataContext;
            ((SystemPageViewModel)DataContext).CurrentEntity = user;
            this.OnResetUserPolicy(user);
        }

        //// Event handlers

        /// <summary>
        /// Occurs when the page is loaded.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Utilities.Trace("TIMING: System page loaded START");
            SystemPageViewModel viewModel = DataContext as SystemPageViewModel;
            if (viewModel != null)
            {
                // Loading is deferred to the first view rather than node construction, and runs
                // again on every Loaded event.
                viewModel.Load();
                viewModel.IsPageViewed = true;
            }

            Utilities.Trace("TIMING: System page loaded END");
        }
    }

    /// <summary>
    /// System page node.
    /// </summary>
    public class SystemPageNode : BasePageNode
    {
        /// <summary>
        /// Initializes a new instance of the SystemPageNode class.
        /// </summary>
        public SystemPageNode()
        {
            Utilities.Trace("TIMING: System page node constructor START");
            SystemPageViewModel viewModel = new SystemPageViewModel(Factory);
            // Subscribed before the page exists so a policy change raised at any point reaches the
            // node's notifications.
            viewModel.JitaPolicyChanged += new EventHandler(OnJitaPolicyChanged);
            this.Page = new SystemPage(viewModel);
            this.Description = Properties.Resources.ProductDescription;
            this.FormalName = Properties.Resources.ProductName;
            this.FriendlyName = Properties.Resources.ChangeAccessNavigationLink;
            this.UniqueId = "IXVEVO.DeviceAccessManager.SystemPage";
            this.ScrollingMode = DigitalPersona.Application.SDK.Plugin.ScrollingMode.AutomaticBoth;
            this.HelpBookmark = "300";

            // Initialize as hidden; we want to see if the current user is local admin
            // before we allow them to see the system page.
            this.IsEnabled = false;
            Utilities.Trace("TIMING: System page node constructor END");
        }

        /// <summary>
        /// Runs the reset to the default machine policy when the user page asks for it.
        /// </summary>
        /// <param name="parameters">The parameters the host hands over with the selection.</param>
        public override void Select(string parameters)
        {
            if (parameters == "ResetToDefaultMachinePolicy")
            {
                ((SystemPageViewModel)this.Page.DataContext).Default.Execute(null);
            }
        }

        /// <summary>
        /// Adds a warning notification when the JITA policy changes.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnJitaPolicyChanged(object sender, EventArgs e)
        {
            // The match is on explanation text, so repeated policy changes add one warning only; a
            // different resource string would allow duplicates.
            if (!this.Notifications.Any(n => n.Explanation == Properties.Resources.WarningJitaPolicyChange))
            {
                DeviceAccessManagerNotificationMessage notification = new DeviceAccessManagerNotificationMessage(
                Properties.Resources.WarningJitaPolicyChange, DigitalPersona.Application.SDK.Plugin.SecurityLevel.Warning, null, false);
                this.Notifications.Add(notification);
                // The level is raised only together with the first warning and is never lowered
                // here.
                this.Level = DigitalPersona.Application.SDK.Plugin.SecurityLevel.Warning;
            }
        }
    }
}
