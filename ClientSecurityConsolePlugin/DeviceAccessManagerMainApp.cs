using System;
using System.Collections.Generic;
using System.Security.Principal;
using DigitalPersona.Application.SDK.Plugin;
using DigitalPersona.Application.SDK.Site;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// The plug-in's start, which the host creates: it makes the user, system and settings page
    /// nodes and hands each the host's site.
    /// </summary>
    public class DeviceAccessManagerMainApp : IConsolePlugin, IDisposable
    {
        /// <summary>
        /// The system page node, enabled only for a local administrator.
        /// </summary>
        private SystemPageNode systemPageNode;

        /// <summary>
        /// Initializes a new instance of the DeviceAccessManagerMainApp class.
        /// </summary>
        public DeviceAccessManagerMainApp()
        {
            this.systemPageNode = new SystemPageNode();
            this.Nodes = new List<ConsoleNode> { new UserPageNode(), this.systemPageNode, new SettingsPageNode() };
        }

        /// <summary>
        /// Gets the plug-in's page nodes.
        /// </summary>
        public IList<ConsoleNode> Nodes { get; private set; }

        /// <summary>
        /// Hands the host's site to every node and enables the system page for a local administrator.
        /// </summary>
        /// <param name="site">The host's site.</param>
        public void Initialize(IConsoleSite site)
        {
            foreach (ConsoleNode node in this.Nodes)
            {
                node.Initialize(site);
            }

            this.systemPageNode.IsEnabled = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            Utilities.Trace("System page enabled: {0}", this.systemPageNode.IsEnabled);
        }

        /// <summary>
        /// Disposes of the nodes.
        /// </summary>
        public void Dispose()
        {
            foreach (ConsoleNode node in this.Nodes)
            {
                ((IDisposable)node).Dispose();
            }
        }
    }
}
