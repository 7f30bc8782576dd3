namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections.Generic;
    using System.Security.Principal;

    /// <summary>
    /// Page view model for the signed-in user's own device access: the access that the system
    /// policy gives this user, shown read-only.
    /// </summary>
    public class UserPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the UserPageViewModel class.
        /// </summary>
        /// <param name="factoryToUse">The factory to use to construct other classes derived from BaseViewModel</param>
        public UserPageViewModel(IFactory factoryToUse)
            : base(factoryToUse)
        {
            this.IsEditable = false;
        }

        /// <summary>
        /// Gets the SID of the signed-in Windows account.
        /// </summary>
        protected virtual string SignedInUserSid
        {
            get { return WindowsIdentity.GetCurrent().User.Value; }
        }

        /// <summary>
        /// Loads the policy again when the stored policy has changed since it was loaded; the page
        /// calls this every second.
        /// </summary>
        public void CheckForPolicyChange()
        {
            if (this.SystemPolicy != null && this.StorageAdapter.StoredPolicyRevision != this.SystemPolicy.Revision)
            {
                Utilities.Trace("Stored policy revision changed from {0}, reloading", this.SystemPolicy.Revision);
                this.Load();
            }
        }

        /// <summary>
        /// Builds the signed-in user's read-only view of the system policy.
        /// </summary>
        /// <param name="machinePolicy">The machine configuration holding the local users.</param>
        protected override void PostLoad(MachineConfiguration machinePolicy)
        {
            if (machinePolicy == null)
            {
                throw new ArgumentNullException("machinePolicy");
            }

            string sid = this.SignedInUserSid;
            List<User> users = new List<User>(machinePolicy.Users);
            User user = users.Find(u => u.Sid == sid);
            if (user == null)
            {
                user = new User { Sid = sid, IsAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator) };
                user.ResolveAccountSid();
                users.Add(user);
            }

            // Mark users in the policy as administrators or not, so group entries apply to them
            this.MarkAdminUsers(users);

            this.CurrentPolicy = this.SystemPolicy.GetPolicy(user);
            if (this.CurrentPolicy.IsSimplePolicy)
            {
                this.CurrentPolicy.MakeSimple(this.SystemPolicy.CheckForSimplePolicyWarnings());
                this.Usage.UserPageSimpleViewShown = true;
            }
            else
            {
                this.Usage.UserPageAdvancedViewShown = true;
            }

            this.CurrentPolicy.MakeReadOnly();
            this.SetDeviceClassesFromPolicy();
            this.CheckDurationColumnVisibility();
        }
    }
}
