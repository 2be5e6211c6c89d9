// Stand-in for ControlzEx: registers theme resource dictionaries and merges the chosen one into the
// application resources. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ControlzEx.Theming
{
    /// <summary>
    /// Supplies a library's themes. The stand-in needs nothing from it.
    /// </summary>
    public class LibraryThemeProvider
    {
    }

    /// <summary>
    /// A theme is a resource dictionary; its name is the file name without ".xaml".
    /// </summary>
    public class LibraryTheme
    {
        public LibraryTheme(Uri resourceAddress, LibraryThemeProvider libraryThemeProvider)
        {
            ResourceAddress = resourceAddress;
            Name = Path.GetFileNameWithoutExtension(resourceAddress.AbsolutePath);
        }

        public string Name { get; }

        public Uri ResourceAddress { get; }
    }

    public class ThemeManager
    {
        public static ThemeManager Current { get; } = new ThemeManager();

        private readonly List<LibraryTheme> Themas = new List<LibraryTheme>();
        private ResourceDictionary Toegepast;

        public LibraryTheme AddLibraryTheme(LibraryTheme libraryTheme)
        {
            Themas.Add(libraryTheme);
            return libraryTheme;
        }

        /// <summary>
        /// Merges the dictionary of the named theme into the application resources, in place of
        /// the one applied before.
        /// </summary>
        public void ChangeTheme(Application app, string themeName)
        {
            LibraryTheme Thema = Themas.First(Parameter => Parameter.Name.Equals(themeName));
            ResourceDictionary Woordenboek = new ResourceDictionary { Source = Thema.ResourceAddress };

            if (Toegepast != null)
            {
                app.Resources.MergedDictionaries.Remove(Toegepast);
            }
            app.Resources.MergedDictionaries.Add(Woordenboek);
            Toegepast = Woordenboek;
        }
    }
}
