// A short example host, standing in for the security console host so the plug-in can be tried on
// Windows: it creates the plug-in's start, lists its enabled nodes, shows the chosen node's page
// and plays the host's site. It does the host's part and no more.
namespace ExampleHost
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DigitalPersona.Application.SDK.Plugin;
    using DigitalPersona.Application.SDK.Site;
    using IXVEVO.ProtectTools.DeviceAccessManager;

    /// <summary>
    /// The host window: the enabled nodes on the left, the chosen node's page on the right.
    /// </summary>
    public class HostWindow : Window, IConsoleSite
    {
        private readonly DeviceAccessManagerMainApp plugin;

        private readonly ListBox nodeList = new ListBox { Width = 240, DisplayMemberPath = "FriendlyName" };

        private readonly Frame pageFrame = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };

        public HostWindow()
        {
            this.Title = "Example host";
            this.Width = 1100;
            this.Height = 700;
            this.SelectPage = new DeviceAccessManagerCommand(p => this.Select((ISelectPageArgs)p), p => true);

            this.plugin = new DeviceAccessManagerMainApp();
            this.plugin.Initialize(this);
            this.nodeList.ItemsSource = this.plugin.Nodes.Where(n => n.IsEnabled).ToList();
            this.nodeList.SelectionChanged += (sender, e) => this.Show(this.nodeList.SelectedItem as ConsoleNode);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(this.nodeList, Dock.Left);
            panel.Children.Add(this.nodeList);
            panel.Children.Add(new ScrollViewer { Content = this.pageFrame, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            this.Content = panel;
            this.Closed += (sender, e) => this.plugin.Dispose();
        }

        public ICommand SelectPage { get; private set; }

        [STAThread]
        public static void Main()
        {
            new Application().Run(new HostWindow());
        }

        public MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            // The view models may ask from a worker thread; the box belongs to the window's thread.
            return this.Dispatcher.Invoke(() => MessageBox.Show(this, message, caption, buttons, image));
        }

        private void Show(ConsoleNode node)
        {
            if (node != null)
            {
                this.pageFrame.Navigate(node.Page);
            }
        }

        private void Select(ISelectPageArgs args)
        {
            ConsoleNode node = this.plugin.Nodes.FirstOrDefault(n => n.IsEnabled && n.UniqueId == args.Page as string);
            if (node != null)
            {
                this.nodeList.SelectedItem = node;
                node.Select(args.Parameters);
            }
        }
    }
}
