/*
 * At startup, joins the command-line arguments into Arguments, registers light and dark colour
 * schemes with the theme manager, then applies the light one.
 */
using ControlzEx.Theming;
using MahApps.Metro.Theming;
using System;
using System.Windows;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        public string Arguments { get; set; }
        protected override void OnStartup(StartupEventArgs e)
        {
            foreach (var arg in e.Args)
            {
                // Joined with no separator, so arguments "a" and "b" give "ab".
                Arguments += arg;
            }
            ThemeManager.Current.AddLibraryTheme(new LibraryTheme(new Uri("pack://application:,,,/ValneMex;component/Light.Kleurschema.xaml"), MahAppsLibraryThemeProvider.DefaultInstance));

            ThemeManager.Current.AddLibraryTheme(new LibraryTheme(new Uri("pack://application:,,,/ValneMex;component/Dark.Kleurschema.xaml"), MahAppsLibraryThemeProvider.DefaultInstance));

            // The scheme must be registered above before it can be chosen by name here.
            ThemeManager.Current.ChangeTheme(this, "Light.Kleurschema");
            
            base.OnStartup(e); 
        }
    }
}
