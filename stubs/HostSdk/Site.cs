// Stand-in for the security console host's SDK (site part): a plain replacement holding only the
// types and members that this product calls. The host itself is not part of this tree.
namespace DigitalPersona.Application.SDK.Site
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// The host console as a plug-in sees it.
    /// </summary>
    public interface IConsoleSite
    {
        /// <summary>
        /// Shows a message box owned by the console and returns the user's answer.
        /// </summary>
        MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton buttons, MessageBoxImage image);

        /// <summary>
        /// Selects a page; the parameter is an <see cref="ISelectPageArgs"/>.
        /// </summary>
        ICommand SelectPage { get; }
    }

    /// <summary>
    /// The page to select and what to hand it.
    /// </summary>
    public interface ISelectPageArgs
    {
        /// <summary>
        /// Gets or sets the page to select: its node's unique id.
        /// </summary>
        object Page { get; set; }

        /// <summary>
        /// Gets or sets the parameters handed to the selected page.
        /// </summary>
        string Parameters { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to remove the entry from the navigation history.
        /// </summary>
        bool RemoveBackEntry { get; set; }
    }
}
