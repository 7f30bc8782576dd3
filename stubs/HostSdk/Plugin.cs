// Stand-in for the security console host's SDK (plug-in part): a plain replacement holding only
// what this product uses and the least the host needs to load a plug-in. The host itself is not
// part of this tree.
namespace DigitalPersona.Application.SDK.Plugin
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DigitalPersona.Application.SDK.Site;

    /// <summary>
    /// How the host scrolls a node's page.
    /// </summary>
    public enum ScrollingMode
    {
        AutomaticBoth
    }

    /// <summary>
    /// The state a node or a notification reports to the host.
    /// </summary>
    public enum SecurityLevel
    {
        Normal,
        Warning,
        Error,
        TertiaryAction
    }

    /// <summary>
    /// A message the host shows for a node.
    /// </summary>
    public interface INotificationMessage
    {
        string Explanation { get; }

        SecurityLevel Level { get; }

        /// <summary>
        /// Gets the command the host offers with the message, or null for none.
        /// </summary>
        ICommand Action { get; }

        bool IsEnabled { get; }
    }

    /// <summary>
    /// A page node: what the host lists, shows and selects.
    /// </summary>
    public class ConsoleNode
    {
        public ConsoleNode()
        {
            this.IsEnabled = true;
            this.Notifications = new ObservableCollection<INotificationMessage>();
        }

        public Page Page { get; set; }

        public string Description { get; set; }

        public string Tooltip { get; set; }

        public string FormalName { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// Gets or sets the id by which ISelectPageArgs.Page selects this node.
        /// </summary>
        public string UniqueId { get; set; }

        public ScrollingMode ScrollingMode { get; set; }

        public string HelpBookmark { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the host lists the node.
        /// </summary>
        public bool IsEnabled { get; set; }

        public SecurityLevel Level { get; set; }

        public ObservableCollection<INotificationMessage> Notifications { get; private set; }

        /// <summary>
        /// The host hands the node its site once, before the node is shown.
        /// </summary>
        public virtual void Initialize(IConsoleSite site)
        {
        }

        /// <summary>
        /// The host selects the node, handing it ISelectPageArgs.Parameters.
        /// </summary>
        public virtual void Select(string parameters)
        {
        }
    }

    /// <summary>
    /// A plug-in's start: the host creates it, hands it its site and lists its nodes.
    /// </summary>
    public interface IConsolePlugin
    {
        IList<ConsoleNode> Nodes { get; }

        void Initialize(IConsoleSite site);
    }
}
