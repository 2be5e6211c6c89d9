// Stand-in for MahApps.Metro dialogs: a message is a WPF MessageBox, input and progress are small
// WPF windows. Each is shown through the window's Dispatcher, so any thread may call it. Not the
// real library.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme,
        Accented
    }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }

        public string DefaultText { get; set; }
    }

    /// <summary>
    /// Shows the message and progress of a running job in a small window until it is closed.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly Window Venster;
        private readonly TextBlock Bericht;
        private readonly ProgressBar Voortgang;

        internal ProgressDialogController(Window venster, TextBlock bericht, ProgressBar voortgang)
        {
            Venster = venster;
            Bericht = bericht;
            Voortgang = voortgang;
        }

        public void SetMessage(string message) => Venster.Dispatcher.InvokeAsync(() => Bericht.Text = message);

        public void SetProgress(double value) => Venster.Dispatcher.InvokeAsync(() => Voortgang.Value = value);

        /// <summary>
        /// Closes at once, without the MahApps animation; this controller has no cancel or
        /// indeterminate support, which the MahApps controller has.
        /// </summary>
        public Task CloseAsync() => Venster.Dispatcher.InvokeAsync(Venster.Close).Task;
    }

    public static class DialogManager
    {
        /// <summary>
        /// AffirmativeAndNegative asks OK/Cancel; OK is Affirmative.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            // Shown as a modal WPF MessageBox instead of the MahApps overlay inside the window,
            // and settings is not read, while MahApps uses it for button texts and the colour
            // scheme.
            return window.Dispatcher.InvokeAsync(() =>
            {
                MessageBoxButton Knoppen = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
                return MessageBox.Show(window, message, title, Knoppen) == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative;
            }).Task;
        }

        /// <summary>
        /// Returns the text entered, or null when cancelled.
        /// </summary>
        public static Task<string> ShowInputAsync(this MetroWindow window, string title, string message, MetroDialogSettings settings = null)
        {
            return window.Dispatcher.InvokeAsync(() =>
            {
                // Of the settings, only DefaultText is read here.
                TextBox Invoer = new TextBox { Text = settings?.DefaultText ?? string.Empty, Margin = new Thickness(0, 10, 0, 10) };
                Button Ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 5, 0) };
                Button Annuleren = new Button { Content = "Annuleren", IsCancel = true, MinWidth = 80 };
                StackPanel Knoppen = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
                Knoppen.Children.Add(Ok);
                Knoppen.Children.Add(Annuleren);
                StackPanel Inhoud = new StackPanel { Margin = new Thickness(10), Width = 400 };
                Inhoud.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
                Inhoud.Children.Add(Invoer);
                Inhoud.Children.Add(Knoppen);

                Window Dialoog = NieuwVenster(window, title, Inhoud);
                Ok.Click += (sender, e) => Dialoog.DialogResult = true;
                Dialoog.Loaded += (sender, e) => Invoer.Focus();

                return Dialoog.ShowDialog() == true ? Invoer.Text : null;
            }).Task;
        }

        /// <summary>
        /// The window stays disabled while the progress window is open, as under the real overlay.
        /// isCancelable is not offered.
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return window.Dispatcher.InvokeAsync(() =>
            {
                TextBlock Bericht = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap };
                ProgressBar Voortgang = new ProgressBar { Maximum = 1d, Height = 16, Margin = new Thickness(0, 10, 0, 0) };
                StackPanel Inhoud = new StackPanel { Margin = new Thickness(10), Width = 400 };
                Inhoud.Children.Add(Bericht);
                Inhoud.Children.Add(Voortgang);

                Window Dialoog = NieuwVenster(window, title, Inhoud);
                window.IsEnabled = false;
                Dialoog.Closed += (sender, e) => window.IsEnabled = true;
                Dialoog.Show();

                return new ProgressDialogController(Dialoog, Bericht, Voortgang);
            }).Task;
        }

        private static Window NieuwVenster(MetroWindow eigenaar, string titel, UIElement inhoud)
        {
            return new Window
            {
                Title = titel,
                Content = inhoud,
                Owner = eigenaar.IsLoaded ? eigenaar : null,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = eigenaar.IsLoaded ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
        }
    }
}
