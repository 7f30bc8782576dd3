using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using PTDMInformationStoreLib;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Provides access to Device Access Manager runtime services.
    /// </summary>
    public class DeviceAccessManagerRuntime : IRuntime
    {
        private DAMEngine damService;

        /// <summary>
        /// Initializes a new instance of the DeviceAccessManagerRuntime class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public DeviceAccessManagerRuntime()
        {
            // If COM creation fails the error is only traced and damService stays null; later
            // members then catch the failure or throw it.
            try
            {
                Type t = Marshal.GetTypeFromCLSID(new Guid("1F6AAE68-2DE5-4C9C-84F7-BAA7DEBD927E"));
                damService = (DAMEngine)Activator.CreateInstance(t);
            }
            catch(Exception e)
            {
                Utilities.Trace("Error creating DAM engine: {0}", e.ToString());
            }
        }

        /// <summary>
        /// Used for unit testing purposes only.  Takes a mock DAM service implementation.
        /// </summary>
        /// <param name="damServiceToUse"></param>
        public DeviceAccessManagerRuntime(DAMEngine damServiceToUse)
        {
            damService = damServiceToUse;
        }

        /// <summary>
        /// Gets the runtime's status reflecting the DAM enabled state.
        /// </summary>
        public ProductStatus CurrentStatus
        {
            get
            {
                // Stays Unknown when the engine call throws.
                ProductStatus status = ProductStatus.Unknown;

                try
                {
                    // get global status
                    enENGINESTATUS engineStatus = enENGINESTATUS.eENGINESTATUS_NONE_RUNNING;
                    damService.GetStatus(out engineStatus);

                    // are the driver and service enabled
                    if (damService.AutoStartDAMDrv && damService.AutoStartFlcdlock)
                    {
                        status = (engineStatus == enENGINESTATUS.eENGINESTATUS_ALL_RUNNING) ? ProductStatus.Running : ProductStatus.Stopped;
                    }
                    // else if the service is disable
                    else
                    {
                        status = ProductStatus.NotEnabled;
                    }
                }
                catch(Exception e)
                {
                    Utilities.Trace("Error getting DAM status: {0}", e.ToString());
                }

                return status;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether DAM is enabled.
        /// </summary>
        public bool IsEnabled 
        {
            get
            {
                bool isEnabled = false;

                try
                {
                    // Only on now and on after reboot counts as enabled; mixed states read as
                    // disabled.
                    isEnabled = (damService.OnOffSwitch == enONOFFSWITCH.eONOFFSWITCH_CURRENT_ON_ONREBOOT_ON);
                 }
                catch(Exception e)
                {
                    Utilities.Trace("Error getting DAM on/off status: {0}", e.ToString());
                }

                return isEnabled;
            }
            set
            {
                try
                {
                    if (value)
                    {
                        // Reads the current state first so no switch is written when it already
                        // matches.
                        if (IsEnabled == false)
                        {
                            Utilities.Trace("Starting DAM...");
                            damService.OnOffSwitch = enONOFFSWITCH.eONOFFSWITCH_CURRENT_ON_ONREBOOT_ON;
                            Utilities.Trace("DAM started");
                        }
                    }
                    // Any state other than off now and off after reboot, mixed ones included, is
                    // switched off.
                    else if (damService.OnOffSwitch != enONOFFSWITCH.eONOFFSWITCH_CURRENT_OFF_ONREBOOT_OFF)
                    {
                        Utilities.Trace("Stopping DAM...");
                        // Turning off applies now and after reboot.
                        damService.OnOffSwitch = enONOFFSWITCH.eONOFFSWITCH_CURRENT_OFF_ONREBOOT_OFF;
                        Utilities.Trace("DAM stopped");
                    }
                }
                catch (Exception e)
                {
                    Utilities.Trace("Error changing DAM enabled status to {0} : {1}", value, e.ToString());
                }
            }
        }

        /// <summary>
        /// Gets the drive whitelist enforced by the administrator.
        /// </summary>
        public string MandatoryPassThroughDriveList
        {
            get
            {
                string mandatoryAllowList;
                string mandatoryDenyList;
                string userAllowList;
                Utilities.Trace("TIMING: Get passthrough list START");
                // Each getter calls the engine in full and keeps only one of the three lists, so
                // reading both properties makes two calls.
                damService.GetPassthruInformation(out mandatoryAllowList, out mandatoryDenyList, out userAllowList);
                Utilities.Trace("TIMING: Get passthrough list END");
                return mandatoryAllowList;
            }
        }

        /// <summary>
        /// Gets the drive whitelist defined by the current user.
        /// </summary>
        public string CurrentPassThroughDriveList
        {
            get
            {
                string mandatoryAllowList;
                string mandatoryDenyList;
                string userAllowList;
                Utilities.Trace("TIMING: Get passthrough list START");
                damService.GetPassthruInformation(out mandatoryAllowList, out mandatoryDenyList, out userAllowList);
                Utilities.Trace("TIMING: Get passthrough list END");
                return userAllowList;
            }
        }

        /// <summary>
        /// Gets an enumerator over all system devices.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IEnumerator DeviceEnumerator
        {
            get
            {
                Utilities.Trace("TIMING: Get enumerator START");

                // A new COM enumerator object is created on every read.
                Type t = Marshal.GetTypeFromCLSID(new Guid("E4295BD3-04D1-4278-9100-3CDA43EFC0E3"));
                SystemDeviceEnum systemDeviceEnum = (SystemDeviceEnum)Activator.CreateInstance(t);

                IEnumerator enumerator = systemDeviceEnum.GetEnumerator(true, true, false);

                Utilities.Trace("TIMING: Get enumerator END");

                return enumerator;
            }
        }
    }
}
