/*
 * Sends usage statistics from the UI to a local usage service over a named-pipe WCF channel. The
 * constructor builds one channel factory and one proxy, and every later call shares that proxy.
 * Setting one of the view-flag properties to true, or asking for a statistics report, starts a new
 * thread that makes the remote call. Faults and other errors from these calls are written to the
 * trace log rather than passed to the caller. Dispose closes and then aborts the factory.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using System.Threading;
    using IXVEVO.ProtectTools.DeviceAccessManager.Properties;
    using IXVEVO.SecureProducts.Interfaces;

    /// <summary>
    /// Keeps a local copy of each view flag so the getters never need the service. Only the setters
    /// and the report request reach the remote side.
    /// </summary>
    public class UsageServiceClient : IUsageStatistics, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and used by every background thread. Calls can therefore
        /// overlap on this single proxy when several flags are set in quick succession.
        /// </summary>
        private IUsageService remoteUsageService;
        private ChannelFactory<IUsageService> channelFactory;
        private ILog log;

        /// <summary>
        /// Each flag only remembers the last value set. Setting false records it locally and sends
        /// nothing.
        /// </summary>
        private bool helpFileViewed;
        private bool userPageSimpleViewShown;
        private bool userPageAdvancedViewShown;
        private bool systemPageSimpleViewShown;
        private bool systemPageAdvancedViewShown;
        private bool settingsPageShown;

        public UsageServiceClient(ILog logToUse)
        {
            if (logToUse == null)
            {
                throw new ArgumentNullException("logToUse");
            }
            this.log = logToUse;

            // A net.pipe address on localhost, so the service must run on the same machine.
            EndpointAddress endpoint = new EndpointAddress(@"net.pipe://localhost/HpProtectToolsDamUsage/DamUsageService");
            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            channelFactory = new ChannelFactory<IUsageService>(binding, endpoint);
            // WCF opens a proxy from CreateChannel on its first call. A missing service therefore
            // shows up as an error logged by a background thread, not as an exception here.
            remoteUsageService = channelFactory.CreateChannel();
        }

        public bool HelpFileViewed
        {
            get
            {
                return helpFileViewed;
            }
            set
            {
                helpFileViewed = value;
                // Nothing checks the previous value. Setting true twice starts two threads and
                // sends two reports.
                if (value)
                {
                    ReportHelpFileInBackground();
                }
            }
        }

        public bool UserPageSimpleViewShown
        {
            get
            { 
                return userPageSimpleViewShown; 
            }
            set
            {
                userPageSimpleViewShown = value;
                if (value)
                {
                    ReportPageViewInBackground(AvailablePage.UserPageSimpleView);
                }
            }
        }

        public bool UserPageAdvancedViewShown
        {
            get
            {
                return userPageAdvancedViewShown;
            }
            set
            {
                userPageAdvancedViewShown = value;
                if (value)
                {
                    ReportPageViewInBackground(AvailablePage.UserPageAdvancedView);
                }
            }
        }

        public bool SystemPageSimpleViewShown
        {
            get
            {
                return systemPageSimpleViewShown;
            }
            set
            {
                systemPageSimpleViewShown = value;
                if (value)
                {
                    ReportPageViewInBackground(AvailablePage.SystemPageSimpleView);
                }
            }
        }

        public bool SystemPageAdvancedViewShown
        {
            get
            {
                return systemPageAdvancedViewShown;
            }
            set
            {
                systemPageAdvancedViewShown = value;
                if (value)
                {
                    ReportPageViewInBackground(AvailablePage.SystemPageAdvancedView);
                }
            }
        }

        public bool SettingsPageShown
        {
            get
            {
                return settingsPageShown;
            }
            set
            {
                settingsPageShown = value;
                if (value)
                {
                    ReportPageViewInBackground(AvailablePage.SettingsPage);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as the thread is started, so the result says nothing about whether
        /// the report was generated. Failures only appear in the log.
        /// </summary>
        public bool GenerateStatisticsReport(IRuntime runtime)
        {
            GenerateReportInBackground();
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposeAll)
        {
            // The factory is set to null in the finally block, so a second Dispose finds null and
            // does nothing.
            if (channelFactory != null)
            {
                try
                {
                    // Close is only tried on an opened factory. Abort in the finally block still
                    // runs if Close throws or was skipped.
                    if (channelFactory.State == CommunicationState.Opened)
                    {
                        channelFactory.Close();
                    }
                }
                finally
                {
                    channelFactory.Abort();
                    channelFactory = null;
                }
            }
        }

        /// <summary>
        /// Reports that a page has been viewed using a background thread. Required
        /// as this call may be made from the UI thread, and we want to avoid any
        /// potentially long operations there.
        /// </summary>
        /// <param name="pageViewed">The page that has been viewed.</param>
        private void ReportPageViewInBackground(AvailablePage pageViewed)
        {
            // A new Thread is a foreground thread unless IsBackground is set. A pending call can
            // therefore keep the process alive until it returns or fails.
            Thread reportViewThread = new Thread(() =>
                {
                    try
                    {
                        remoteUsageService.ReportPageViewed(pageViewed);
                    }
                    catch (FaultException<SecureProductServiceError> fe)
                    {
                        log.Trace(Resources.ErrorUsageServicePageView, fe.Detail.Message);
                    }
                    catch (Exception e)
                    {
                        log.Trace("Unexpected error reporting page visit: {0}", e.Message);
                    }
                });
            reportViewThread.Start();
        }

        private void ReportHelpFileInBackground()
        {
            // Follows the same pattern as the page-view report, one thread per call with all
            // errors logged.
            Thread reportViewThread = new Thread(() =>
                {
                    try
                    {
                        remoteUsageService.ReportHelpFileViewed();
                    }
                    catch (FaultException<SecureProductServiceError> fe)
                    {
                        log.Trace(Resources.ErrorUsageServiceHelpFile, fe.Detail.Message);
                    }
                    catch (Exception e)
                    {
                        log.Trace("Unexpected error logging help file viewed: {0}", e.Message);
                    }
                });
            reportViewThread.Start();
        }

        private void GenerateReportInBackground()
        {
            // Runs report generation off the calling thread so GenerateStatisticsReport can return
            // at once. This also means the caller cannot wait for the report to finish.
            Thread reportGenerationThread = new Thread(() =>
                {
                    try
                    {
                        remoteUsageService.GenerateReport();
                    }
                    catch (FaultException<SecureProductServiceError> fe)
                    {
                        log.Trace(Resources.ErrorUsageServiceGeneratingReport, fe.Detail.Message);
                    }
                    catch (Exception e)
                    {
                        log.Trace("Unexpected error generating report: {0}", e.Message);
                    }
                });
            reportGenerationThread.Start();
        }
    }
}
