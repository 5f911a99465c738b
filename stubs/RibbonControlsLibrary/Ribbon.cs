// Stand-in for the WPF Ribbon preview (assembly RibbonControlsLibrary, namespace
// Microsoft.Windows.Controls.Ribbon), which is not served: RibbonWindow, Ribbon, RibbonTab,
// RibbonGroup, RibbonButton, RibbonApplicationMenu(Item) and RibbonCommand, built on WPF's own
// Window, DockPanel/Menu/TabControl, TabItem, GroupBox, Button, MenuItem and RoutedUICommand.
// A RibbonCommand is a routed command: a control that carries one binds it on itself, so the
// command's own Executed handlers run when it has any, and otherwise it routes on to the window's
// CommandBindings. A button or menu item holds its command back until it is Loaded: WPF asks a
// command's CanExecute as soon as a Command is set, and while the window is still being built its
// CanExecute handlers would read fields that are not set yet.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonWindow : Window
    {
    }

    public class RibbonCommand : RoutedUICommand
    {
        public string LabelTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        public string ToolTipTitle { get; set; }

        public event ExecutedRoutedEventHandler Executed;

        private static readonly DependencyProperty IsHandedOnProperty =
            DependencyProperty.RegisterAttached("IsHandedOn", typeof(bool), typeof(RibbonCommand));

        // The ribbon controls' Command takes effect only once the control has been Loaded.
        internal static object CoerceCommand(DependencyObject d, object value)
        {
            return (bool)d.GetValue(IsHandedOnProperty) ? value : null;
        }

        internal static void HandOnWhenLoaded(FrameworkElement element, DependencyProperty commandProperty)
        {
            element.Loaded += (sender, e) =>
            {
                element.SetValue(IsHandedOnProperty, true);
                element.CoerceValue(commandProperty);
            };
        }

        // Called by the ribbon controls when their Command changes.
        internal static void Attach(FrameworkElement element, object command)
        {
            RibbonCommand ribbonCommand = command as RibbonCommand;
            if (ribbonCommand == null)
                return;
            element.ToolTip = ribbonCommand.ToolTipTitle;
            element.CommandBindings.Add(new CommandBinding(ribbonCommand,
                (sender, e) => ribbonCommand.Executed(sender, e),
                (sender, e) => e.CanExecute = ribbonCommand.Executed != null));
        }
    }

    [ContentProperty("Tabs")]
    public class Ribbon : DockPanel
    {
        private readonly Menu _Menu = new Menu();
        private readonly TabControl _Tabs = new TabControl();

        public Ribbon()
        {
            SetDock(_Menu, Dock.Top);
            Children.Add(_Menu);
            Children.Add(_Tabs);
        }

        public ItemCollection Tabs
        {
            get { return _Tabs.Items; }
        }

        public RibbonApplicationMenu ApplicationMenu
        {
            get { return _Menu.Items.Count == 0 ? null : (RibbonApplicationMenu)_Menu.Items[0]; }
            set { _Menu.Items.Clear(); _Menu.Items.Add(value); }
        }
    }

    [ContentProperty("Groups")]
    public class RibbonTab : TabItem
    {
        private readonly StackPanel _Groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTab()
        {
            Content = _Groups;
        }

        public string Label
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public UIElementCollection Groups
        {
            get { return _Groups.Children; }
        }
    }

    [ContentProperty("Controls")]
    public class RibbonGroup : GroupBox
    {
        private readonly StackPanel _Controls = new StackPanel { Orientation = Orientation.Horizontal };
        private RibbonCommand _Command;

        public RibbonGroup()
        {
            Content = _Controls;
        }

        // Only labels the group.
        public RibbonCommand Command
        {
            get { return _Command; }
            set { _Command = value; Header = value == null ? null : value.LabelTitle; }
        }

        public UIElementCollection Controls
        {
            get { return _Controls.Children; }
        }
    }

    public class RibbonButton : Button
    {
        static RibbonButton()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonButton), new FrameworkPropertyMetadata(OnCommandChanged, RibbonCommand.CoerceCommand));
        }

        public RibbonButton()
        {
            RibbonCommand.HandOnWhenLoaded(this, CommandProperty);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonButton button = (RibbonButton)d;
            RibbonCommand.Attach(button, e.NewValue);
            if (button.Content == null && e.NewValue is RibbonCommand)
                button.Content = ((RibbonCommand)e.NewValue).LabelTitle;
        }
    }

    // The menu item's header comes from the command's LabelTitle (MenuItem shows a RoutedUICommand's Text).
    public class RibbonApplicationMenuItem : MenuItem
    {
        static RibbonApplicationMenuItem()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonApplicationMenuItem), new FrameworkPropertyMetadata(OnCommandChanged, RibbonCommand.CoerceCommand));
        }

        public RibbonApplicationMenuItem()
        {
            RibbonCommand.HandOnWhenLoaded(this, CommandProperty);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonCommand.Attach((FrameworkElement)d, e.NewValue);
        }
    }

    // A top-level menu item: its Command only labels it, and the Footer follows the items.
    public class RibbonApplicationMenu : MenuItem
    {
        private object _Footer;

        static RibbonApplicationMenu()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonApplicationMenu), new FrameworkPropertyMetadata(OnCommandChanged, RibbonCommand.CoerceCommand));
        }

        public RibbonApplicationMenu()
        {
            RibbonCommand.HandOnWhenLoaded(this, CommandProperty);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonCommand.Attach((FrameworkElement)d, e.NewValue);
        }

        // The labelling command has no handler, so it must not disable the menu.
        protected override bool IsEnabledCore
        {
            get { return true; }
        }

        public object Footer
        {
            get { return _Footer; }
            set
            {
                _Footer = value;
                Items.Add(new Separator());
                Items.Add(value);
            }
        }
    }
}
