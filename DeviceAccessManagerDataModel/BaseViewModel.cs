using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Resources;
using System.Xml;
using System.Xml.Serialization;
using DigitalPersona.Application.SDK.Site;
using System.Security.Principal;
using IXVEVO.SecureProducts.Interfaces;
using IXVEVO.SecureProducts.Common;


namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// The base class for Device Access Manager view models.
    /// </summary>
    public class BaseViewModel : BindableBase, IDisposable
    {
        #region Fields
        private ManualResetEvent viewModelLoaded;
        private DeviceAccessPolicy currentPolicy;
        private bool isDurationColumnVisible;
        private string durationColumnHeader;
        private IRuntime runtime;
        private bool isBusy;
        private string switchOnOffText;
        private bool isHelpTextExpanded = false;
        private ObservableCollection<DeviceClass> deviceClasses;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new instance using given factory.
        /// </summary>
        /// <param name="factoryToUse">The object factory to use.</param>
        public BaseViewModel(IFactory factoryToUse)
        {
            // The factory supplies runtime, storage, usage and audit. A null factory fails before
            // any command or state is set up.
            if (factoryToUse == null)
            {
                throw new ArgumentNullException("factoryToUse");
            }
            this.Apply = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteApply),
                new CanExecuteCommand(this.CanExecuteApply));

            this.Default = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteDefault),
                new CanExecuteCommand(this.CanExecuteDefault));

            this.Refresh = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteRefresh),
                new CanExecuteCommand(this.CanExecuteRefresh));

            this.Reset = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteReset),
                new CanExecuteCommand(this.CanExecuteReset));

            this.ExpandHelpText = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteExpandHelpText),
                new CanExecuteCommand(this.CanExecuteExpandHelpText));

            // The column starts visible with its header until CheckDurationColumnVisibility
            // decides from a policy.
            this.DurationColumnHeader = Properties.Resources.DurationColumnHeader;
            this.IsDurationColumnVisible = true;
            this.IsBusy = false;

            this.DeviceClasses = new ObservableCollection<DeviceClass>();

            this.runtime = factoryToUse.Runtime;
            this.StorageAdapter = factoryToUse.Storage;
            this.Usage = factoryToUse.Usage;
            this.Audit = factoryToUse.Audit;

            IsPageViewed = false;

            // Created unsignalled, and only the load thread sets it, so WaitForAsyncLoad must
            // follow LoadAsync or it blocks indefinitely.
            this.viewModelLoaded = new ManualResetEvent(false);
        }
        #endregion
        #region Public routines and properties

        /// <summary>
        /// Gets a flag that indicates if the system is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }
            set
            {
                this.SetProperty(ref this.isBusy, value);
            }
        }

        /// <summary>
        /// Read-only flag indicating whether the view is editable.
        /// </summary>
        public bool IsEditable { get; protected set; }

        /// <summary>
        /// Flag indicating whether Device Access Manager is Enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Reading the flag also refreshes SwitchOnOffText, so the text follows the runtime
                // state even when it was changed outside this view model.
                bool enabled = this.runtime.IsEnabled;
                this.SwitchOnOffText = enabled ? Properties.Resources.SwitchDeviceAccessManagerOff : Properties.Resources.SwitchDeviceAccessManagerOn;
                return enabled;
            }
            set
            {
                // Only a real change reaches the runtime and the audit, so repeated assignments of
                // the same value write no audit record. The audit is written after the runtime is
                // switched, so a failed switch is not audited.
                if (value != this.runtime.IsEnabled)
                {
                    this.SwitchOnOffText = value ? Properties.Resources.SwitchDeviceAccessManagerOff : Properties.Resources.SwitchDeviceAccessManagerOn;
                    this.runtime.IsEnabled = value;
                    this.Audit.AuditSwitchOnOff(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text of the control that switches Device Access Manager on or off.
        /// </summary>
        public string SwitchOnOffText
        {
            get
            {
                return this.switchOnOffText;
            }
            set
            {
                this.SetProperty(ref this.switchOnOffText, value);
            }
        }

        /// <summary>
        /// A list of users.
        /// </summary>
        public ObservableCollection<User> Users { get; protected set; }

        /// <summary>
        /// Device classes and devices in the currently-loaded policy
        /// </summary>
        public ObservableCollection<DeviceClass> DeviceClasses
        {
            get { return deviceClasses; }
            protected set { this.SetProperty(ref deviceClasses, value); }
        }

        /// <summary>
        /// The machine-wide security policy.
        /// </summary>
        public DeviceAccessPolicy SystemPolicy { get; set; }

        /// <summary>
        /// The active policy
        /// </summary>
        public DeviceAccessPolicy CurrentPolicy
        {
            get { return this.currentPolicy; }
            protected set { this.SetProperty(ref this.currentPolicy, value); }
        }

        /// <summary>
        /// Resets user list, users, devices, etc.
        /// </summary>
        public ICommand Reset { get; set; }

        /// <summary>
        /// Applies the current policy to the machine
        /// </summary>
        public ICommand Apply { get; set; }

        /// <summary>
        /// Resets to defaults
        /// </summary>
        public ICommand Default { get; set; }

        /// <summary>
        /// Refreshes policy from last saved and device configuration from system
        /// </summary>
        public ICommand Refresh { get; set; }

        /// <summary>
        /// Expands or collapses the current help text.
        /// </summary>
        public ICommand ExpandHelpText { get; set; }        

        /// <summary>
        /// Returns a boolean indicating whether the Expand/Collapse 
        /// help filter button is enabled (checked).
        /// </summary>
        public bool IsHelpTextExpanded
        {
            get
            {
                return isHelpTextExpanded;
            }
            set
            {
                SetProperty(ref isHelpTextExpanded, value);
            }
        }

        /// <summary>
        /// Reference to the host console, used to do some page-time things like 
        /// determine the user's groups
        /// </summary>
        public IConsoleSite HostSite { get; set; }

        /// <summary>
        /// Flag indicating whether the duration column will be visible when the
        /// view is shown.  This is determined by whether there are any JITA-enabled
        /// device classes in the current policy.
        /// </summary>
        public bool IsDurationColumnVisible
        {
            get { return isDurationColumnVisible; }
            set { this.SetProperty(ref this.isDurationColumnVisible, value); }
        }

        /// <summary>
        /// The header to display atop the duration column.  This is set based on the 
        /// visibility setting in the previous field.
        /// </summary>
        public string DurationColumnHeader
        {
            get { return durationColumnHeader; }
            set { this.SetProperty(ref this.durationColumnHeader, value); }
        }

        /// <summary>
        /// The current status of the service.
        /// </summary>
        public ProductStatus CurrentStatus
        {
            get { return this.runtime.CurrentStatus; }
        }

        /// <summary>
        /// A structure that keeps track of usage stat for this
        /// DAM instance.
        /// </summary>
        public IUsageStatistics Usage { get; private set; }

        /// <summary>
        /// This DAM instance was the last page viewed.
        /// </summary>
        public bool IsPageViewed { get; set; }
        #endregion
        #region Protected properties
        /// <summary>
        /// A storage adapter for interacting with the local storage for saved status.
        /// </summary>
        protected IStorageAdapter StorageAdapter { get; private set; }

        /// <summary>
        /// The audit interface used to record changes made through this view model.
        /// </summary>
        protected IAudit Audit { get; private set; }
        #endregion

        /// <summary>
        /// Loads this object asynchronously so the UI can come up, mainly to work around
        /// a problem with the system utility and provisioning tasks taking forever due
        /// to a very large anti-malware definition file.
        /// </summary>
        public void LoadAsync()
        {
            Thread loadThread = new Thread(AsyncLoadThreadProc);
            // Reset must come before Start. Resetting afterwards could clear a signal already set
            // by a fast-finishing load and leave WaitForAsyncLoad blocked. Each call starts a new
            // thread.
            this.viewModelLoaded.Reset();
            loadThread.Start();

        }

        /// <summary>
        /// Invoked to block while waiting for an async load to complete.
        /// </summary>
        public void WaitForAsyncLoad()
        {
            // Waits with no timeout. This returns only after a thread started by LoadAsync has
            // finished, whether its load succeeded or failed.
            this.viewModelLoaded.WaitOne();
        }

        /// <summary>
        /// Loads the current state of the machine.  This method communicates with the back-end
        /// network service, and thus can take a while to complete; within the UI, do this in a
        /// backgroud thread.
        /// </summary>
        public void Load()
        {
            try
            {
                Utilities.Trace("Getting current machine configuration...");
                // The machine configuration is read first because it is both merged into the
                // loaded policy and handed to PostLoad.
                MachineConfiguration machineConfig = 
                    new MachineConfiguration(this.runtime.DeviceEnumerator, this.runtime.MandatoryPassThroughDriveList);

                Utilities.Trace("Loading PTDAM system policy...");
                this.SystemPolicy = DeviceAccessPolicy.LoadPolicy(this.StorageAdapter);
                // Order matters: the stored policy is updated from the live configuration and
                // fixed up before PostLoad, so derived classes see the merged result.
                this.SystemPolicy.UpdateFromConfiguration(machineConfig);
                this.SystemPolicy.FixUp();
                this.PostLoad(machineConfig);
            }
            catch (Exception ex)
            {
                // The failure is traced, then rethrown as SecureProductException carrying the
                // original exception and its message. Callers see only that type.
                Utilities.Trace(ex.ToString());
                throw new SecureProductException(
                    "Unable to load device policy: {0}",
                    ex,
                    ex.Message);
            }
        }

        /// <summary>
        /// Saves current device policy and user list to disk.
        /// </summary>
        public void Save()
        {
            try
            {
                // Save does nothing when no policy has been loaded, for example before Load or
                // after it failed early.
                if (this.SystemPolicy != null)
                {
                    Utilities.Trace("Saving PTDAM policy");
                    this.SystemPolicy.SavePolicy(this.StorageAdapter);
                }
            }
            catch (Exception ex)
            {
                // Unlike Load, a save failure is not traced here before being wrapped.
                throw new SecureProductException(
                    "Unable to save device policy: {0}",
                    ex,
                    ex.Message);
            }
        }

        #region IDisposable implementation
        /// <summary>
        /// Disposes of resources allocated by this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of resources allocated by this instance.
        /// </summary>
        protected virtual void Dispose(bool disposeAll)
        {
            if (this.viewModelLoaded != null)
            {
                this.viewModelLoaded.Dispose();
                this.viewModelLoaded = null;
            }
        }
        #endregion

        /// <summary>
        /// Checks to see if the duration column is visible, and sets the
        /// properties thereof; to be called by derived classes upon policy load/selection
        /// </summary>
        protected void CheckDurationColumnVisibility()
        {
            if (this.CurrentPolicy != null)
            {
                // Only the first access entry of each JITA device class decides visibility: the
                // column shows when at least one of them is AllowJita. With no current policy both
                // settings stay unchanged.
                this.IsDurationColumnVisible =
                    this.CurrentPolicy.JitaDeviceClasses.Exists((dc) =>
                        { return dc.AccessControlList[0].AccessLevel == 
                            DeviceAccessLevel.AllowJita; });

                // The header is cleared while the column is hidden and taken from resources when
                // it is shown.
                this.DurationColumnHeader = this.IsDurationColumnVisible ?
                    Properties.Resources.DurationColumnHeader : string.Empty;                    
            }
        }

        /// <summary>
        /// Mark users in the JITA policy to identify Administrators
        /// </summary>
        /// <param name="userList">list of all users on the machine</param>
        protected void MarkAdminUsers(List<User> userList)
        {
            // Mark users in the JITA policy with IsAdmin determined from the user account
            this.SystemPolicy.JitaDeviceClasses.ForEach(dc =>
            {
                dc.MarkAdminUsers(userList);
            });

            // Mark users in the non-JITA policy with IsAdmin determined from the user account
            this.SystemPolicy.NonJitaDeviceClasses.ForEach(dc =>
            {
                dc.MarkAdminUsers(userList);
            }); 
        }

        /// <summary>
        /// Sets the collection of device classes from the active policy.
        /// </summary>
        protected void SetDeviceClassesFromPolicy()
        {
            // CurrentPolicy must be set. Building a new collection and assigning it once replaces
            // DeviceClasses with a single change notification instead of one per add. JITA classes
            // come first.
            ObservableCollection<DeviceClass> deviceClasses = new
                ObservableCollection<DeviceClass>();
            this.CurrentPolicy.JitaDeviceClasses.ForEach((dc) => { deviceClasses.Add(dc); });
            this.CurrentPolicy.NonJitaDeviceClasses.ForEach((dc) => { deviceClasses.Add(dc); });
            this.DeviceClasses = deviceClasses;

            // Set up an event listener on property changes
            foreach (DeviceClass dc in this.DeviceClasses)
            {
                // Each class in the new collection is watched so that expanding one collapses the
                // others.
                dc.PropertyChanged += new PropertyChangedEventHandler(this.OnDeviceClassPropertyChanged);
            }
        }
        #region Virtual methods
        /// <summary>
        /// Called after the load operation completes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected virtual void PostLoad(MachineConfiguration machinePolicy)
        {
            // Derived classes override this to build their state. When started through LoadAsync
            // it runs on the background thread.
            return;
        }

        /// <summary>
        /// Determines whether the reset operation can execute.
        /// </summary>
        protected virtual bool CanExecuteReset(object parameter)
        {
            return false;
        }

        /// <summary>
        /// Resets policy.
        /// </summary>
        protected virtual void ExecuteReset(object parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Determines whether the apply operation can execute.
        /// </summary>
        protected virtual bool CanExecuteApply(object parameter)
        {
            // Apply is available once a current policy exists. Derived classes must also override
            // ExecuteApply, which throws here.
            return this.CurrentPolicy != null;
        }

        /// <summary>
        /// Applies current device permissions and user list to machine.
        /// </summary>
        protected virtual void ExecuteApply(object parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Determines whether the default operation can execute.
        /// </summary>
        protected virtual bool CanExecuteDefault(object parameter)
        {
            return false;
        }

        /// <summary>
        /// Resets to default state.
        /// </summary>
        protected virtual void ExecuteDefault(object parameter)
        {
        }

        /// <summary>
        /// Determines whether the refresh operation can execute.
        /// </summary>
        protected virtual bool CanExecuteRefresh(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Refreshes device configuration and policy from last save.
        /// </summary>
        protected virtual void ExecuteRefresh(object parameter)
        {
        }
        #endregion

        private void OnDeviceClassPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeviceClass dc = sender as DeviceClass;
            // Only an expansion triggers this, and collapsing a class leaves the others alone.
            // Classes are matched by UniqueId, so the sender is never collapsed by its own
            // handler.
            if (e.PropertyName == "IsExpanded" && dc != null && dc.IsExpanded)
            {
                foreach (DeviceClass otherDC in this.DeviceClasses)
                {
                    if (otherDC.UniqueId != dc.UniqueId && 
                        otherDC.IsExpanded)
                    {
                        // This raises the event again for the other class, but its IsExpanded is
                        // now false, so the handler stops there.
                        otherDC.IsExpanded = false;
                    }
                }
            }         
        }

        private bool CanExecuteExpandHelpText(object parameter)
        {
            return true;
        }

        private void ExecuteExpandHelpText(object parameter)
        {
            IsHelpTextExpanded = !IsHelpTextExpanded;
        }

        private void AsyncLoadThreadProc()
        {
            try
            {
                // Load wraps every failure in SecureProductException, so any load error is
                // swallowed here. SystemPolicy may then be null or not fully updated. The finally
                // block still signals, so waiters are released.
                this.Load();
            }
            catch (SecureProductException)
            {
            }
            finally
            {
                this.viewModelLoaded.Set();
            }            
        }
    }
}
