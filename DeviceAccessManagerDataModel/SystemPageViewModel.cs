namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Page view model for the system-wide device access policy. It edits the policy of one entity
    /// at a time (a user, the administrators group or the non-administrators group) and writes
    /// every accepted change straight away through ExecuteApply.
    /// </summary>
    public class SystemPageViewModel : BaseViewModel
    {
        private bool applyChanges;
        private bool isSimpleView;
        private AccessEntity currentEntity;
        private string userGroupHeader;
        private string switchViewText;
        private string switchViewImage;
        private string pageDescription;

        public SystemPageViewModel(IFactory factoryToUse)
            : base(factoryToUse)
        {
            this.SwitchView = new DeviceAccessManagerCommand(this.ExecuteSwitchView, this.CanExecuteSwitchView);
            this.SwitchOnOff = new DeviceAccessManagerCommand(this.ExecuteSwitchOnOff, this.CanExecuteSwitchOnOff);
            
            // Apply stays on except while CurrentEntity is being switched. Without this, loading a
            // new entity's policy into the view would be merged back into the system policy as
            // though it were an edit.
            this.applyChanges = true;
            // Cleared while the code itself rewrites device entries, so the resulting change
            // notifications do not come back into ChangeAccess as user edits.
            this.IsAccessChangeEnabled = true;

            this.Users = new ObservableCollection<User>();
            this.Groups = new ObservableCollection<Group>();
            this.IsEditable = true;
            this.IsHelpTextExpanded = true;
            // These handlers keep at most one group expanded at a time. Both groups are static, so
            // the subscription lasts as long as they do and holds on to this view model.
            Group.AdminGroup.PropertyChanged += new PropertyChangedEventHandler(OnGroupPropertyChanged);
            Group.NonAdminGroup.PropertyChanged += new PropertyChangedEventHandler(OnGroupPropertyChanged);
        }

        /// <summary>
        /// Notify listeners that jita policy has been changed
        /// </summary>
        public event EventHandler JitaPolicyChanged;
        
        /// <summary>
        /// Gets or sets localized switch value text
        /// </summary>
        public string SwitchViewText
        {
            get
            {
                return this.switchViewText;
            }

            set
            {
                this.SetProperty(ref this.switchViewText, value, "SwitchViewText");
            }
        }

        /// <summary>
        /// Gets or sets localized switch view image
        /// </summary>
        public string SwitchViewImage
        {
            get
            {
                return this.switchViewImage;
            }

            set
            {
                this.SetProperty(ref this.switchViewImage, value, "SwitchViewImage");
            }
        }

        /// <summary>
        /// Gets or sets localized page description
        /// </summary>
        public string SystemPageDescription
        {
            get
            {
                return this.pageDescription;
            }

            set
            {
                this.SetProperty(ref this.pageDescription, value, "SystemPageDescription");
            }
        }

        public ICommand SwitchView
        {
            get;
            set;
        }

        public ICommand SwitchOnOff
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current entity the user is managing
        /// </summary>
        public AccessEntity CurrentEntity
        {
            get 
            {
                return this.currentEntity; 
            }

            // A null value is ignored and the previous entity stays selected. A non-null value
            // reloads the policy, turns it into its simple form in simple view, recomputes
            // warnings and refreshes the device class rows.
            set
            {
                try
                {
                    if (value != null)
                    {
                        // Set before the new policy is loaded, so any apply triggered while the
                        // view is being refilled has no effect. The finally block turns it back on
                        // even if loading throws.
                        this.applyChanges = false;
                        value.IsSelected = true;
                        this.SetProperty(ref this.currentEntity, value, "CurrentEntity");
                        this.CurrentPolicy = SystemPolicy.GetPolicy(value);
                        if (this.IsSimpleView)
                        {
                            // The simple form has to exist before CheckForWarningsSimple runs,
                            // because that method looks up the device classes of CurrentPolicy by
                            // UniqueId.
                            this.CurrentPolicy.MakeSimple(SystemPolicy.CheckForSimplePolicyWarnings());
                            this.CheckForWarningsSimple();
                        }
                        else
                        {
                            this.CheckForWarningsAdvanced();
                        }

                        this.SetDeviceClassesFromPolicy();
                        this.CheckDurationColumnVisibility();
                    }
                }
                finally
                {
                    this.applyChanges = true;
                }
            }
        }

        /// <summary>
        /// Gets a collection of user/groups who have access the JITA policy screen
        /// </summary>
        public ObservableCollection<Group> Groups
        {
            get; 
            private set;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether simple view is displayed 
        /// </summary>
        public bool IsSimpleView
        {
            get 
            {
                return this.isSimpleView; 
            }

            // Every assignment rebuilds the group list and selects the administrators group, even
            // if the value has not changed. The current selection is therefore lost each time this
            // is set.
            set
            {
                Utilities.Trace("IsSimpleView: {0}", value);
                this.SetProperty(ref this.isSimpleView, value, "IsSimpleView");
                this.SwitchViewText = value ? Properties.Resources.ShowAdvancedViewLink : Properties.Resources.ShowSimpleViewLink;
                this.SwitchViewImage = value ? "pack://application:,,,/ClientSecurityConsolePlugin;component/Resources/more.png" : "pack://application:,,,/ClientSecurityConsolePlugin;component/Resources/less.png";
                this.UserGroupHeader = value ? Properties.Resources.GroupsHeader : Properties.Resources.UsersAndGroupsHeader;
                this.SystemPageDescription = value ? Properties.Resources.SystemPageSimpleViewDescription : Properties.Resources.SystemPageAdvancedViewDescription;
                this.Groups.Clear();
                // Group members are rebuilt from Users on every switch. Simple view leaves both
                // groups empty, so individual users can only be picked in advanced view.
                Group.AdminGroup.Members.Clear();
                Group.NonAdminGroup.Members.Clear();

                if (this.IsSimpleView)
                {
                    Usage.SystemPageSimpleViewShown = true;
                }
                else
                {
                    // Split user list into admin and normal users
                    Usage.SystemPageAdvancedViewShown = true;
                    // Advanced view files each user under exactly one group according to IsAdmin.
                    // A user whose flag changes only moves after the next switch or refresh.
                    Group.AdminGroup.Members.AddRange(this.Users.Where(u => u.IsAdmin));
                    Group.NonAdminGroup.Members.AddRange(this.Users.Where(u => !u.IsAdmin));
                }

                // Make the user management page simple
                this.Groups.Add(Group.AdminGroup);
                this.Groups.Add(Group.NonAdminGroup);

                // Default to showing administrators in simple view
                this.CurrentEntity = this.Groups[0];
            }
        }

        /// <summary>
        /// Gets or sets the header string USERS/GROUPS or GROUPS
        /// </summary>
        public string UserGroupHeader
        {
            get 
            {
                return this.userGroupHeader; 
            }
            
            protected set
            {
                this.SetProperty(ref this.userGroupHeader, value, "UserGroupHeader");
            }
        }

        private bool IsAccessChangeEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Confirm that the user wants to set large JITA duration.
        /// This is done only if the policy to be written currently has zero duration
        /// </summary>
        /// <returns>true if user accepts the confirmation dialog</returns>
        public bool ConfirmLargeDuration()
        {
            return HostSite.ShowMessage(
                Properties.Resources.WarningLargeJitaDuration,
                Properties.Resources.ConfirmJitaDuration,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Exclamation) == MessageBoxResult.OK;
        }
        
        /// <summary>
        /// Change the access type for the given resource
        /// </summary>
        /// <param name="resourceChanged">access resource changed by user</param>
        /// <param name="isDurationChange">true if it's a change in duration</param>
        public void ChangeAccess(AccessResource resourceChanged, bool isDurationChange)
        {
            // Re-entry guard. Changes made by this class while it cascades a setting to devices
            // are skipped here, so they are neither prompted for nor audited twice.
            if (this.IsAccessChangeEnabled && resourceChanged != null)
            {
                // Changing any setting will keep track of the change and set is Inherit to false
                resourceChanged.AccessControlList[0].IsInherited = false;

                // The order of these checks matters when one type derives from another, because
                // the first matching type wins. A JITA class must be caught before the plain
                // device class branch.
                if (resourceChanged is Device)
                {
                    this.ChangeDeviceAccess(resourceChanged as Device);
                }
                else if (resourceChanged is JitaDeviceClass)
                {
                    // Picking AllowJita without changing the duration is not handled here. Only a
                    // duration change, or a move to some other access level, is written and
                    // audited.
                    if (isDurationChange || resourceChanged.AccessControlList[0].AccessLevel != DeviceAccessLevel.AllowJita)
                    {
                        this.ChangeJitaDeviceClassAccess(resourceChanged as JitaDeviceClass);
                    }
                }
                else if (resourceChanged is DeviceClass)
                {
                    this.ChangeDeviceClassAccess(resourceChanged as DeviceClass);
                }

                // The policy is saved even if the user declined a prompt above, because the class
                // or device entry itself has already changed.
                this.ExecuteApply(null);

                // JITA was changed - recheck the duration columns show/hide
                this.CheckDurationColumnVisibility();

                if (this.IsSimpleView)
                {
                    this.CheckForWarningsSimple();
                }
                else
                {
                    this.CheckForWarningsAdvanced();
                }
            }
        }
        
        /// <summary>
        /// Can the current policy be reset to default.  Provides support for CanExecute() 
        /// </summary>
        /// <param name="parameter">command parameter</param>
        /// <returns>true if the command can be executed</returns>
        protected override bool CanExecuteReset(object parameter)
        {
            // Reset only works per user, since groups have no inherited defaults to go back to.
            return this.CurrentEntity is User;
        }

        /// <summary>
        /// Reset the current policy to default.  This command is enabled for users only.
        /// </summary>
        /// <param name="parameter">command parameter</param>
        protected override void ExecuteReset(object parameter)
        {
            if (this.CurrentEntity is User)
            {
                User currentUser = this.CurrentEntity as User;
                string message = string.Empty;
                if (currentUser.IsAdmin)
                {
                    message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ResetDialogPrompt, currentUser.DisplayName, Group.AdminGroup.DisplayName);
                }
                else
                {
                    message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ResetDialogPrompt, currentUser.DisplayName, Group.NonAdminGroup.DisplayName);
                }

                if (this.HostSite.ShowMessage(message, Properties.Resources.ResetDialogTitle, MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK)
                {
                    // Read before Reset changes the policy, so the JITA page is only notified when
                    // the policy actually moved away from the JITA default.
                    bool isCurrentPolicyDefaultJitaPolicy = this.CurrentPolicy.IsDefaultJitaPolicy;
                    SystemPolicy.Reset(this.CurrentEntity as User);
                    this.Save();
                    
                    // For reset all other objects re-read the policy from host
                    this.CurrentEntity = currentUser;

                    // Audit 
                    string auditDetail = string.Format(CultureInfo.CurrentCulture, Properties.Resources.AuditUserPolicyReset, currentUser.DisplayName);
                    this.Audit.AuditPolicyChange(auditDetail);

                    // Notify JITA page that student's policy has changed
                    if (!isCurrentPolicyDefaultJitaPolicy && this.JitaPolicyChanged != null)
                    {
                        this.JitaPolicyChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Merge the current policy into the system policy and save it
        /// </summary>
        /// <param name="parameter">command parameter</param>
        protected override void ExecuteApply(object parameter)
        {
            // Does nothing while CurrentEntity is being switched, or when no entity has been
            // chosen yet.
            if (this.applyChanges && this.currentEntity != null)
            {
                Utilities.Trace("Executing Apply command");
                this.SystemPolicy.MergePolicy(this.CurrentPolicy);
                this.Save();
            }
        }

        /// <summary>
        /// Work done on the background thread after load of data is finished
        /// </summary>
        /// <param name="machinePolicy">policy containing current machine users</param>
        protected override void PostLoad(MachineConfiguration machinePolicy)
        {
            // Runs on a background thread. The list building below assumes machinePolicy.Users is
            // not null.
            if (machinePolicy == null)
            {
                throw new ArgumentNullException("machinePolicy");
            }

            // Primary user's policy in the main portion of the UI
            // This workflow is needed to fully load the machine policy
            Utilities.Trace("System mode - show local users plus Admin and Users groups");
            this.CreateUserList(machinePolicy);

            // Admin flags have to be set before IsSimpleView is assigned. That setter splits users
            // by IsAdmin and checks warnings using those flags.
            this.MarkAdminUsers(machinePolicy.Users);

            this.SystemPolicy.CheckForWarnings();

            // Opens in whichever view can show the stored policy. A policy that is not simple
            // opens in advanced view.
            this.IsSimpleView = SystemPolicy.IsSimplePolicy;

            this.SwitchOnOffText = this.IsEnabled ? Properties.Resources.SwitchDeviceAccessManagerOff : Properties.Resources.SwitchDeviceAccessManagerOn;
        }

        /// <summary>
        /// Can the system policy be reset to default
        /// </summary>
        /// <param name="parameter">reset parameter</param>
        /// <returns>always true</returns>
        protected override bool CanExecuteDefault(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Reset the system policy to default after confirmation
        /// </summary>
        /// <param name="parameter">command parameter</param>
        protected override void ExecuteDefault(object parameter)
        {
            if (this.HostSite.ShowMessage(Properties.Resources.ResetToDefaultPrompt, Properties.Resources.ResetToDefaultTitle, MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK)
            {
                // Read before the reset so the JITA page is only notified if the reset changed the
                // JITA policy.
                bool isCurrentPolicyDefaultJitaPolicy = this.SystemPolicy.IsDefaultJitaPolicy;
                this.SystemPolicy.ResetToDefault();
                this.Save();
                Audit.AuditPolicyChange(Properties.Resources.AuditSystemPolicyReset);
                
                // Notify JITA page that student's policy has changed
                if (!isCurrentPolicyDefaultJitaPolicy && this.JitaPolicyChanged != null)
                {
                    this.JitaPolicyChanged(this, new EventArgs());
                }
                
                // Need a thread to reset UI after lock registry access is complete
                // Using the main UI thread would cause a deadlock
                Action resetAction = () =>
                {
                    // The following updates the UI - CurrentPolicy doesn't need to be defaulted 
                    // because the SystemPolicy class sets it as one of its permissions
                    this.CurrentEntity = this.Groups[0];
                };
                // Runs on a separate thread, not the UI thread, because of the deadlock described
                // above. The caller waits for it to finish, so the selection and policy are not
                // read or applied while the thread rewrites them.
                Thread resetThread = new Thread(new ThreadStart(resetAction.Invoke));
                resetThread.Start();                
                resetThread.Join();
            }
        }

        /// <summary>
        /// Can the current window be refreshed. Provides support for CanExecute() 
        /// </summary>
        /// <param name="parameter">command parameter</param>
        /// <returns>true if the command can be executed</returns>
        protected override bool CanExecuteRefresh(object parameter)
        {
            // Not available in simple view
            return !this.IsSimpleView;
        }

        /// <summary>
        /// Refresh the current window by rereading the user lists
        /// </summary>
        /// <param name="parameter">command parameter</param>
        protected override void ExecuteRefresh(object parameter)
        {
            try
            {
                this.IsBusy = true;
                // Load goes back to the stored view. Saving the current view first keeps the user
                // in the view they had open during a refresh.
                bool simple = this.IsSimpleView;
                this.Load();
                this.IsSimpleView = simple;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private void ChangeDeviceClassAccess(DeviceClass deviceClass)
        {
            string audit = string.Empty;

            // Is this a change for a user or for a group?
            bool firstAccessLevelIsAllow = deviceClass.AccessControlList[0].AccessLevel == DeviceAccessLevel.Allow;
            if (this.CurrentEntity is User)
            {
                // It's for a user:
                // Setting defaults for a user is stored in the user registry area only; no other users are affected
                // There's no extra warning needed
                string message = deviceClass.AccessControlList[0].AccessLevel == DeviceAccessLevel.Allow ? Properties.Resources.AllowAccessAllDevices : Properties.Resources.DenyAccessAllDevices;
                // With a class that has no devices, the user is not prompted at all.
                if (deviceClass.Devices.Count > 0)
                {
                    // Yes applies the class setting to every device and removes their
                    // device-specific entries. No keeps the device-specific settings and only
                    // updates devices that were still inheriting.
                    if (this.HostSite.ShowMessage(string.Format(CultureInfo.CurrentCulture, message, deviceClass.DisplayName), Properties.Resources.ConfirmAccessChange, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Contains devices - prompt for warning
                        try
                        {
                            this.IsAccessChangeEnabled = false;
                            deviceClass.Devices.ForEach(d =>
                            {
                                d.AccessControlList[0].AccessLevel = deviceClass.AccessControlList[0].AccessLevel;
                                d.AccessControlList[0].IsDirty = false;
                                d.AccessControlList[0].IsInherited = true;
                            });

                            // Remove the device-specific entries from policy
                            this.SystemPolicy.RemoveDeviceAccessEntries(deviceClass, this.CurrentEntity);
                        }
                        finally
                        {
                            this.IsAccessChangeEnabled = true;
                        }

                        audit = string.Format(CultureInfo.CurrentCulture, firstAccessLevelIsAllow ? Properties.Resources.AuditUserAllowedAccessToDeviceClass : Properties.Resources.AuditUserDeniedAccessToDeviceClass, this.CurrentEntity.DisplayName, deviceClass.DisplayName);
                    }
                    else
                    {
                        // User still wants to access the device in the context of the device class
                        try
                        {
                            this.IsAccessChangeEnabled = false;
                            deviceClass.Devices.ForEach(d =>
                            {
                                // If any device entries don't match new setting make it match (except Inherit entries)
                                if (d.AccessControlList[0].IsInherited)
                                {
                                    d.AccessControlList[0].AccessLevel = deviceClass.AccessControlList[0].AccessLevel;
                                    d.AccessControlList[0].IsDirty = false;
                                }
                            });
                        }
                        finally
                        {
                            this.IsAccessChangeEnabled = true;
                        }

                        audit = string.Format(CultureInfo.CurrentCulture, firstAccessLevelIsAllow ? Properties.Resources.AuditUserAllowedAccessToDeviceClassOnly : Properties.Resources.AuditUserDeniedAccessToDeviceClassOnly, this.CurrentEntity.DisplayName, deviceClass.DisplayName);
                    }
                }
                else
                {
                    // No device entries - just device class entry
                    audit = string.Format(CultureInfo.CurrentCulture, firstAccessLevelIsAllow ? Properties.Resources.AuditUserAllowedAccessToDeviceClassOnly : Properties.Resources.AuditUserDeniedAccessToDeviceClassOnly, this.CurrentEntity.DisplayName, deviceClass.DisplayName);
                }
            }
            else
            {
                // It's for a group - need to figure out if rest of group needs the warning prompt
                bool showWarningForGroup = true;
                bool userDidNotCancelNotification = true;
                if (this.IsSimpleView)
                {
                    // In advanced view the group prompt is always shown. In simple view it is
                    // shown only when the class carries a warning.
                    showWarningForGroup = deviceClass.IsWarningMessagePresent;
                }

                if (showWarningForGroup)
                {
                    string message = deviceClass.AccessControlList[0].AccessLevel == DeviceAccessLevel.Allow ? Properties.Resources.AllowDeviceClassGroupAccess : Properties.Resources.DenyDeviceClassGroupAccess;
                    userDidNotCancelNotification = this.HostSite.ShowMessage(string.Format(CultureInfo.CurrentCulture, message, this.CurrentEntity.DisplayName, deviceClass.DisplayName), Properties.Resources.ConfirmAccessChange, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                }

                if (userDidNotCancelNotification)
                {
                    // Change the defaults for the group
                    this.SystemPolicy.SetDeviceClassAccessForGroup(deviceClass, this.CurrentEntity as Group, deviceClass.AccessControlList[0].AccessLevel);
                    try
                    {
                        this.IsAccessChangeEnabled = false;
                        deviceClass.Devices.ForEach(d =>
                        {
                            // Make all device entries match the new setting
                            d.AccessControlList[0].AccessLevel = deviceClass.AccessControlList[0].AccessLevel;
                            d.AccessControlList[0].IsDirty = false;
                            d.AccessControlList[0].IsInherited = true;
                        });
                    }
                    finally
                    {
                        this.IsAccessChangeEnabled = true;
                    }

                    audit = string.Format(CultureInfo.CurrentCulture, firstAccessLevelIsAllow ? Properties.Resources.AuditGroupAllowedAccessToDeviceClass : Properties.Resources.AuditGroupDeniedAccessToDeviceClass, this.CurrentEntity.DisplayName, deviceClass.DisplayName);
                }
                else
                {
                    try
                    {
                        this.IsAccessChangeEnabled = false;
                        deviceClass.Devices.ForEach(d =>
                        {
                            // If any device entries don't match new setting make it match (except Inherit entries)
                            if (d.AccessControlList[0].IsInherited)
                            {
                                d.AccessControlList[0].AccessLevel = deviceClass.AccessControlList[0].AccessLevel;
                                d.AccessControlList[0].IsDirty = false;
                            }
                        });
                    }
                    finally
                    {
                        this.IsAccessChangeEnabled = true;
                    }

                    // Only applies to group entry, no warnings
                    audit = string.Format(CultureInfo.CurrentCulture, firstAccessLevelIsAllow ? Properties.Resources.AuditGroupAllowedAccessToDeviceClassOnly : Properties.Resources.AuditGroupDeniedAccessToDeviceClassOnly, this.CurrentEntity.DisplayName, deviceClass.DisplayName);
                }
            }

            // Audit 
            this.Audit.AuditPolicyChange(audit);
        }

        private void ChangeJitaDeviceClassAccess(JitaDeviceClass jitaDeviceClass)
        {
            // JITA device class is always changed at the group level
            string audit = string.Empty;
            // For a user, the JITA entry already on the class is taken as it stands, with no
            // prompt and no separate group write. Only the audit and the notification happen.
            if (this.CurrentEntity is Group)
            {
                bool showWarningForGroup = true;
                bool userHasNotCancelled = true;
                if (this.IsSimpleView)
                {
                    showWarningForGroup = jitaDeviceClass.IsWarningMessagePresent;
                }

                if (showWarningForGroup)
                {
                    userHasNotCancelled = this.HostSite.ShowMessage(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ChangeAccessForAllUsersInTheGroup, this.CurrentEntity.DisplayName), Properties.Resources.ConfirmAccessChange, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                }

                if (userHasNotCancelled)
                {
                    this.SystemPolicy.SetJitaDeviceClassAccessForGroup(jitaDeviceClass, this.CurrentEntity as Group, jitaDeviceClass.AccessControlList[0] as JitaAccessEntry);

                    // Case 1: Prompt needed if setting any user in the current group
                    // Case 2: Prompt needed if setting group wide policy and showing the warning is deemed necessary
                    audit = string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.AuditChangeGroupAccessForJitaDeviceClass,
                        jitaDeviceClass.DisplayName,
                        jitaDeviceClass.AccessControlList[0].ToString(),
                        this.CurrentEntity.DisplayName);
                }
                else
                {
                    // Only applies to group entry, no warnings
                    audit = string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.AuditChangeDefaultGroupAccessForJitaDeviceClass,
                        jitaDeviceClass.DisplayName,
                        this.CurrentEntity.DisplayName,
                        jitaDeviceClass.AccessControlList[0].ToString());
                }
            }
            else
            {
                // It's for a user - setting defaults for a user is stored in the user registry area only; no other users are affected
                // There's no extra warning needed
                audit = string.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.AuditChangeUserAccessForJitaDeviceClass,
                    jitaDeviceClass.DisplayName,
                    this.CurrentEntity.DisplayName,
                    jitaDeviceClass.AccessControlList[0].ToString());
            }

            // Audit 
            this.Audit.AuditPolicyChange(audit);
            
            // Notify listeners that JITA policy changed
            if (this.JitaPolicyChanged != null)
            {
                // Unlike the reset paths, the sender here is the changed class rather than this
                // view model, and the event is raised even if the user declined the prompt.
                this.JitaPolicyChanged(jitaDeviceClass, new EventArgs());
            }
        }

        private void ChangeDeviceAccess(Device device)
        {
            string audit = string.Empty;

            // It's for a device - do the right thing for group first
            if (this.CurrentEntity is Group)
            {
                string message = device.AccessControlList[0].AccessLevel == DeviceAccessLevel.Allow ? Properties.Resources.AllowAccessForAllUsersInGroup : Properties.Resources.DenyAccessForAllUsersInGroup;
                // Yes writes the device setting for the whole group. No leaves only the group's
                // own entry, which is audited as the default group access.
                if (this.HostSite.ShowMessage(string.Format(CultureInfo.CurrentCulture, message, device.DisplayName, this.CurrentEntity.DisplayName), Properties.Resources.ConfirmAccessChange, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    this.SystemPolicy.SetDeviceAccessForGroup(device, this.CurrentEntity as Group, device.AccessControlList[0].AccessLevel);

                    if (device.AccessControlList[0].AccessLevel == DeviceAccessLevel.Allow)
                    {
                        // Case 1: Prompt needed if setting any user in the current group/device  
                        audit = string.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.AuditAllGroupMembersAllowedAccessToDevice,
                            this.CurrentEntity.DisplayName,
                            device.DisplayName);
                    }
                    else
                    {
                        // Case 2: Prompt needed if setting group wide policy and showing the warning is deemed necessary
                        audit = string.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.AuditAllGroupMembersDeniedAccessToDevice,
                            this.CurrentEntity.DisplayName,
                            device.DisplayName);
                    }
                }
                else
                {
                    // Only applies to group entry, no warnings
                    audit = string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.AuditDefaultGroupAccessToDevice,
                        device.DisplayName,
                        this.CurrentEntity.DisplayName,
                        device.AccessControlList[0].AccessLevel);
                }
            }
            else
            {
                // It's for a user - setting defaults for a user is stored in the user registry area only; no other users are affected
                // There's no extra warning needed
                if (device.AccessControlList[0].AccessLevel == DeviceAccessLevel.Allow)
                {
                    audit = string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.AuditUserAllowedAccessToDevice,
                        this.CurrentEntity.DisplayName,
                        device.DisplayName);
                }
                else
                {
                    audit = string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.AuditUserDeniedAccessToDevice,
                        this.CurrentEntity.DisplayName,
                        device.DisplayName);
                }
            }

            // Audit 
            this.Audit.AuditPolicyChange(audit);
        }

        /// <summary>
        /// Gets a value indicating whether switch view can be executed
        /// </summary>
        /// <param name="parameter">required but ignored command parameter</param>
        /// <returns>true if allowed to change views</returns>
        private bool CanExecuteSwitchView(object parameter)
        {
            return true;
        }
        
        /// <summary>
        /// Switch between simple and advanced view
        /// </summary>
        /// <param name="parameter">required but ignored command parameter</param>
        private void ExecuteSwitchView(object parameter)
        {
            this.IsSimpleView = !this.IsSimpleView;
        }
        
        /// <summary>
        /// Gets a value indicating whether switching on or off can be executed
        /// </summary>
        /// <param name="parameter">required but ignored command parameter</param>
        /// <returns>true if allowed to switch on or off</returns>
        private bool CanExecuteSwitchOnOff(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Switch between enabled and disabled state
        /// </summary>
        /// <param name="parameter">required but ignored command parameter</param>
        private void ExecuteSwitchOnOff(object parameter)
        {
            // Only toggles IsEnabled. Because the switch text is only set in PostLoad, any refresh
            // of that label has to come from the base class.
            this.IsEnabled = !this.IsEnabled;
        }

        /// <summary>
        /// Create the user list 
        /// </summary>
        /// <param name="machinePolicy">policy containing list of local machine users</param>
        private void CreateUserList(MachineConfiguration machinePolicy)
        {
            // Both groups are added again here. IsSimpleView clears and re-adds them afterwards.
            this.Users.Clear();
            this.Groups.Clear();
            this.Groups.Add(Group.AdminGroup);
            this.Groups.Add(Group.NonAdminGroup);

            // Used for advanced view
            machinePolicy.Users.ForEach(u =>
            {
                this.Users.Add(u);
            });
        }

        private void CheckForWarningsAdvanced()
        {
            // Check for warnings in the current store (specific user, administrators or users scope)
            this.CurrentPolicy.CheckForWarnings(this.CurrentEntity);
            
            // Check for system-wide warnings - i.e. ones that couldn't be shown the simple view
            SystemPolicy.CheckForWarnings();
        }

        /// <summary>
        /// Warnings are rebuilt from scratch. Any user entry on a class, or any device entry on a
        /// simple non-JITA class, flags both that class and the owning group as not fully shown in
        /// simple view.
        /// </summary>
        private void CheckForWarningsSimple()
        {
            // Reset all warnings
            Group.AdminGroup.WarningMessage = string.Empty;
            Group.NonAdminGroup.WarningMessage = string.Empty;

            // Add device class level warnings for all simple device classes (JITA and non-JITA)
            // This is a view we initially need to iterate through the policy and see if there is any policy
            // that's not shown in the simple view - with possible device level entries for users or for other groups
            // In that case we label the group with a warning
            foreach (JitaDeviceClass deviceClass in this.SystemPolicy.JitaDeviceClasses)
            {
                // Assumes that every JITA class in the system policy also exists in CurrentPolicy
                // with the same UniqueId. Find returns null otherwise, and the next line would
                // throw.
                JitaDeviceClass simpleDeviceClass = this.CurrentPolicy.JitaDeviceClasses.Find(dc =>
                {
                    return dc.UniqueId == deviceClass.UniqueId;
                });

                // Reset device class warning first
                simpleDeviceClass.WarningMessage = string.Empty;

                // Check whether policy has any user management entries
                foreach (AccessEntry entry in deviceClass.AccessControlList)
                {
                    User user = entry.Entity as User;
                    if (user != null)
                    {
                        // We have a user entry
                        // Set device class warning second, only if user entries are present
                        simpleDeviceClass.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleView;
                        if (user.IsAdmin)
                        {
                            Group.AdminGroup.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                        }
                        else
                        {
                            Group.NonAdminGroup.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                        }
                    }
                }
            }

            // Repeat for non-JITA device classes
            foreach (DeviceClass deviceClass in this.SystemPolicy.NonJitaDeviceClasses)
            {
                // We look deeper on this one - only simple device classes as there are 3 non-simple entries we do not support in user management.
                if (DeviceClassGuids.NonJitaSimpleDeviceClassGuids.Contains(deviceClass.UniqueId))
                {
                    // Like the JITA lookup above, this assumes a matching simple class exists in
                    // CurrentPolicy.
                    DeviceClass simpleDeviceClass = this.CurrentPolicy.NonJitaDeviceClasses.Find(dc =>
                    {
                        return dc.UniqueId == deviceClass.UniqueId;
                    });

                    // Reset device class warning first
                    simpleDeviceClass.WarningMessage = string.Empty;

                    // Check whether policy has any user management entries
                    foreach (AccessEntry entry in deviceClass.AccessControlList)
                    {
                        User user = entry.Entity as User;
                        if (user != null)
                        {
                            // We have a user entry
                            // Set device class warning second, only if user entries are present
                            simpleDeviceClass.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleView;
                            if (user.IsAdmin)
                            {
                                Group.AdminGroup.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                            }
                            else
                            {
                                Group.NonAdminGroup.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                            }
                        }
                    }
    
                    foreach (Device device in deviceClass.Devices)
                    {
                        // Any device-level entry at all means the class cannot be shown in simple
                        // view, whatever kind of entity owns the entry.
                        foreach (AccessEntry entry in device.AccessControlList)
                        {
                            // We don't support any device-specific entries in simple view 
                            simpleDeviceClass.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleView;
                            User user = entry.Entity as User;
                            if (user == null)
                            {
                                // It is a group-specific entry - we don't support that in user management
                                entry.Entity.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                            }
                            else
                            {
                                // This is a user entry - user management supports it at the group level
                                if (user.IsAdmin)
                                {
                                    Group.AdminGroup.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                                }
                                else
                                {
                                    Group.NonAdminGroup.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleViewGroup;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Notification handler for any property changing on the group
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">information about property that's changed</param>
        private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Group group = sender as Group;

            // Only reacts when a group is expanded. Collapsing does nothing, so zero groups
            // expanded is possible but two never are. Groups are compared by Sid.
            if (e.PropertyName == "IsExpanded" && group != null && group.IsExpanded)
            {
                foreach (Group g in this.Groups)
                {
                    if (g.Sid != group.Sid && g.IsExpanded)
                    {
                        g.IsExpanded = false;
                    }
                }

                if (!group.IsSelected)
                {
                    // Expanding a group also selects it, which in turn can change CurrentEntity
                    // through the view's binding.
                    group.IsSelected = true;
                }
            }
        }
    }
}
