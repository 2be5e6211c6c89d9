// Stand-in for MahApps.Metro: MetroWindow as a plain WPF window that shows its right window
// commands and flyouts, plus the controls the XAML names. Not the real library.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ControlzEx.Theming;
using MahApps.Metro.Controls.Dialogs;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window whose template (Themes/Generic.xaml) puts the right window commands above the
    /// content and the flyouts over it.
    /// </summary>
    public class MetroWindow : Window
    {
        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public static readonly DependencyProperty RightWindowCommandsProperty = DependencyProperty.Register(nameof(RightWindowCommands), typeof(WindowCommands), typeof(MetroWindow), new PropertyMetadata(null, LogischKindWijzigen));
        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null, LogischKindWijzigen));

        public WindowCommands RightWindowCommands
        {
            get => (WindowCommands)GetValue(RightWindowCommandsProperty);
            set => SetValue(RightWindowCommandsProperty, value);
        }

        public FlyoutsControl Flyouts
        {
            get => (FlyoutsControl)GetValue(FlyoutsProperty);
            set => SetValue(FlyoutsProperty, value);
        }

        /// <summary>
        /// Shared settings that the dialogs of this window use.
        /// </summary>
        public MetroDialogSettings MetroDialogOptions { get; set; } = new MetroDialogSettings();

        /// <summary>
        /// Commands and flyouts become logical children of the window, so names, data context
        /// and resources reach them as they reach the content.
        /// </summary>
        private static void LogischKindWijzigen(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MetroWindow Venster = (MetroWindow)d;
            if (e.OldValue != null)
            {
                Venster.RemoveLogicalChild(e.OldValue);
            }
            if (e.NewValue != null)
            {
                Venster.AddLogicalChild(e.NewValue);
            }
        }
    }

    /// <summary>
    /// Buttons in a row, shown at the top right of a MetroWindow.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            FrameworkElementFactory Paneel = new FrameworkElementFactory(typeof(StackPanel));
            Paneel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(Paneel);
        }
    }

    /// <summary>
    /// Holds the flyouts of a MetroWindow on top of one another.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }

    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// A panel along one side of the window, visible while IsOpen.
    /// </summary>
    public class Flyout : HeaderedContentControl
    {
        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left));

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }

    /// <summary>
    /// A plain tab control.
    /// </summary>
    public class MetroAnimatedSingleRowTabControl : TabControl
    {
    }
}

namespace MahApps.Metro.Theming
{
    public class MahAppsLibraryThemeProvider : LibraryThemeProvider
    {
        public static readonly MahAppsLibraryThemeProvider DefaultInstance = new MahAppsLibraryThemeProvider();
    }
}
