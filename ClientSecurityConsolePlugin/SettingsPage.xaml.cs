using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page
    {
        /// <summary>
        /// Initializes a new instance of the SettingsPage class.
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the SettingsPage class.
        /// </summary>
        /// <param name="model">The model for the page.</param>
        public SettingsPage(SettingsPageViewModel model)
        {
            // The view model is assigned before InitializeComponent so bindings created while the
            // XAML loads resolve against it instead of a null context.
            DataContext = model;
            InitializeComponent();
        }

        /// <summary>
        /// Occurs when the user toggles the status of a drive.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Both casts can fail quietly, so a page built with the parameterless constructor
            // ignores the toggle instead of throwing.
            SettingsPageViewModel vm = DataContext as SettingsPageViewModel;
            CheckBox cb = sender as CheckBox;
            if ((vm != null) && (cb != null))
            {
                // A null Drive or a null IsChecked is passed through as is; the view model decides
                // what either means.
                vm.ChangeDriveStatus(cb.DataContext as Drive, cb.IsChecked);
            }
        }

        /// <summary>
        /// Occurs when the page is loaded. This allows us to populate the hardware
        /// when the user first views the page, instead of when the plugin is started.
        /// </summary>
        /// <param name="sender">Object that invoked the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Utilities.Trace("TIMING: Settings page loaded START");
            SettingsPageViewModel viewModel = DataContext as SettingsPageViewModel;
            if (viewModel != null)
            {
                // set the page data context to null - this clears the bindings
                DataContext = null;

                // set the data context back to the viewModel - bindings will
                // all be set up again
                viewModel.Load();
                // Load runs while the context is null, so nothing binds to half-loaded data;
                // reassigning afterwards rebuilds every binding against the loaded state.
                DataContext = viewModel;
                // Set only after a successful load, so the flag records that the page was actually
                // shown with data.
                viewModel.IsPageViewed = true;
            }

            Utilities.Trace("TIMING: Settings page loaded END");
        }
    }

    /// <summary>
    /// Settings page node.
    /// </summary>
    public class SettingsPageNode : BasePageNode
    {
        /// <summary>
        /// Initializes a new instance of the SettingsPageNode class.
        /// </summary>
        public SettingsPageNode()
        {
            Utilities.Trace("TIMING: Settings page node constructor START");
            SettingsPageViewModel viewModel = new SettingsPageViewModel(Factory);
            this.Page = new SettingsPage(viewModel);
            this.Description = Properties.Resources.SettingsPageDescription;
            this.FormalName = Properties.Resources.ProductName;
            this.FriendlyName = Properties.Resources.SettingsNavigationName;
            this.ScrollingMode = DigitalPersona.Application.SDK.Plugin.ScrollingMode.AutomaticBoth;
            this.UniqueId = "IXVEVO.DeviceAccessManager.Settings";
            this.HelpBookmark = "400";
            Utilities.Trace("TIMING: Settings page node constructor END");
        }
    }
}
