/*
 * Builds WPF input panels that pair a label, a text box and a browse button in a DockPanel, with
 * an apply button beneath, all inside a vertical StackPanel handed back to the caller. Each browse
 * button opens a Windows Forms dialog and, on OK, writes the chosen path into the text box that
 * shares its DockPanel, found by Name through the logical tree. The three builders share their
 * border settings through BorderSetClass and their margins through FormatMarge, and StackToevoegen
 * merges one panel's children into another.
 */
using System.Linq;
using System.Windows.Controls;

namespace ValneMex
{
    public static class LayoutClass
    {
        /// <summary>
        /// Adds ToevoegenStackPanel itself to StackPanel, then moves each of its children over as
        /// well. A child that still has a parent cannot be added in WPF, so each one is taken out
        /// of ToevoegenStackPanel first; the loop runs over a copy of the list it changes.
        /// </summary>
        public static void StackToevoegen(StackPanel StackPanel, StackPanel ToevoegenStackPanel)
        {
            // ToevoegenStackPanel keeps its place in StackPanel but is emptied by the loop below,
            // so its former children end up right after it, in their old order.
            StackPanel.Children.Add(ToevoegenStackPanel);

            // The Cast is needed because UIElementCollection is non-generic; ToList takes the
            // snapshot before the first Remove runs.
            foreach (System.Windows.UIElement Element in ToevoegenStackPanel.Children.Cast<System.Windows.UIElement>().ToList())
            {
                ToevoegenStackPanel.Children.Remove(Element);
                StackPanel.Children.Add(Element);
            }
        }

        /// <summary>
        /// Builds the browser row: a 55-wide label, the 250-wide text box, a file-picker button,
        /// and the apply button on its own line below the row.
        /// </summary>
        public static StackPanel BrowserKnopStackLayout()
        {
            // One border set object is shared by the label and the apply button of this panel, so
            // both take the same border settings.
            var BorderSet = BorderSetClass.GetBorderSetClass();

            StackPanel StackPanel = new StackPanel {
                Margin = FormatMarge.Rand(5, 10, 0, 10),
                Orientation = Orientation.Vertical,
            };

            TekstBlok BrowserPadTekstBlok = new TekstBlok { BorderSetClass = BorderSet, Tekst = "Browser:", Width = 55 };
            // The Name is what the click handler looks up with FindLogicalNode, so it must stay in
            // step with the string used there.
            TextBox BrowserPadTextBox = new TextBox() { Name = "BrowserPadTextBox", Text = string.Empty, ToolTip = "Browserlocatie", Width = 250 };

            ToepassenKnop ToepassenKnop = new ToepassenKnop { BorderSetClass = BorderSet, Margin = FormatMarge.Rond(0) };

            Button BrowserPadSelecterenKnop = new Button() { Content = "Bladeren", Margin = FormatMarge.Links(20) };

            // The sender's Parent is cast to DockPanel, so the button must sit directly inside the
            // DockPanel built below, beside the text box it fills.
            BrowserPadSelecterenKnop.Click += (Afzender, e) =>
            {
                // CheckFileExists makes the dialog refuse a name that does not exist,
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes, and the filter shows every file while FileName and InitialDirectory only
                // preselect a starting point.
                System.Windows.Forms.OpenFileDialog OpenFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    DefaultExt = ".txt",
                    FileName = "chrome",
                    Filter = "Alle bestanden |*.*",
                    InitialDirectory = @"C:\Program Files\Google\Chrome\Application",
                    RestoreDirectory = true,
                    CheckFileExists = true
                };

                // ShowDialog blocks until the user closes the dialog; on Cancel the text box keeps
                // its old text.
                System.Windows.Forms.DialogResult Resultaat = OpenFileDialog.ShowDialog();

                if (Resultaat == System.Windows.Forms.DialogResult.OK)
                {
                    DockPanel Parent = (DockPanel)((Button)Afzender).Parent;
                    // FindLogicalNode searches the DockPanel and its logical descendants for that
                    // Name, so the text box must stay in the same DockPanel as the button.
                    TextBox TextBox = (TextBox)System.Windows.LogicalTreeHelper.FindLogicalNode(Parent, "BrowserPadTextBox");
                    // FileName is already a full path after OK, so no joining is needed.
                    TextBox.Text = OpenFileDialog.FileName;
                }
            };


            // With DockPanel's default left docking and LastChildFill, the label and text box line
            // up from the left and the browse button takes the remaining width; Left alignment
            // keeps the row only as wide as its content.
            StackPanel.Children.Add(new DockPanel
            {
                Margin = FormatMarge.Rand(10, 10, 5, 10),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Children =
                {
                    BrowserPadTekstBlok,
                    BrowserPadTextBox,
                    BrowserPadSelecterenKnop
                }
            });

            // No click handler is attached to the apply button in this method, so whatever it does
            // comes from ToepassenKnop or from the caller.
            StackPanel.Children.Add(ToepassenKnop);

            return StackPanel;
        }

        /// <summary>
        /// Same layout as BrowserKnopStackLayout, but the browse button picks a folder instead of a
        /// file and fills VensterMapTextBox.
        /// </summary>
        public static StackPanel MapKnopStackLayout()
        {
            var BorderSet = BorderSetClass.GetBorderSetClass();

            StackPanel StackPanel = new StackPanel
            {
                Margin = FormatMarge.Rand(5, 10, 0, 10),
                Orientation = Orientation.Vertical,
            };

            TekstBlok VensterMapTekstBlok = new TekstBlok { BorderSetClass = BorderSet, Tekst = "Map:", Width = 55 };
            // The Name must match the FindLogicalNode lookup in the click handler.
            TextBox VensterMapTextBox = new TextBox() { Name = "VensterMapTextBox", Text = string.Empty, ToolTip = "Map", Width = 250 };

            ToepassenKnop VensterMapToepassenKnop = new ToepassenKnop { BorderSetClass = BorderSet, Margin = FormatMarge.Rond(0) };

            Button VensterMapSelecterenKnop = new Button() { Content = "Bladeren", Margin = FormatMarge.Links(20) };

            VensterMapSelecterenKnop.Click += (Afzender, e) =>
            {
                // ShowNewFolderButton false limits the user to folders that already exist; no
                // RootFolder is set, so the dialog opens at its default root.
                System.Windows.Forms.FolderBrowserDialog FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    Description = "Klik op de map.",
                    ShowNewFolderButton = false
                };

                System.Windows.Forms.DialogResult Resultaat = FolderBrowserDialog.ShowDialog();

                if (Resultaat == System.Windows.Forms.DialogResult.OK)
                {
                    DockPanel Parent = (DockPanel)((Button)Afzender).Parent;
                    TextBox TextBox = (TextBox)System.Windows.LogicalTreeHelper.FindLogicalNode(Parent, "VensterMapTextBox");
                    TextBox.Text = FolderBrowserDialog.SelectedPath;
                }
            };


            StackPanel.Children.Add(new DockPanel
            {
                Margin = FormatMarge.Rand(10, 10, 5, 10),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Children =
                {
                    VensterMapTekstBlok,
                    VensterMapTextBox,
                    VensterMapSelecterenKnop
                }
            });

            StackPanel.Children.Add(VensterMapToepassenKnop);

            return StackPanel;
        }

        /// <summary>
        /// Builds the error-folder row like MapKnopStackLayout, with a 75-wide label and a 150-wide
        /// text box, and adds below the apply button a further panel from
        /// Functies.KnopSchuifbalkStackLayout that is given this same text box.
        /// </summary>
        public static StackPanel SimulatieNaamMetKnopStackLayout()
        {
            var BorderSet = BorderSetClass.GetBorderSetClass();

            StackPanel StackPanel = new StackPanel
            {
                Margin = FormatMarge.Rand(5, 10, 0, 10),
                Orientation = Orientation.Vertical,
            };

            TekstBlok SimulatieNaamTekstBlok = new TekstBlok { BorderSetClass = BorderSet, Tekst = "Foutenmap:", Width = 75 };
            TextBox SimulatieNaamTextBox = new TextBox() { Name = "SimulatieNaamTextBox", Text = string.Empty, ToolTip = "Foutenmap", Width = 150 };

            Border SimulatieNaamSchuifbalkBorder = new FormatBorder { BorderSetClass = BorderSet };
            // The text box is handed to KnopSchuifbalkStackLayout together with its own border and
            // a randomly generated colour, and the returned panel then becomes the text box's
            // DataContext, so any bindings on the text box resolve against that panel.
            StackPanel SimulatieNaamSchuifbalkStackPanel = Functies.KnopSchuifbalkStackLayout("Naam simulatie:", "----", ColorHelper.GenereerWillekeurigeKleur(), SimulatieNaamSchuifbalkBorder, SimulatieNaamTextBox);
            SimulatieNaamTextBox.DataContext = SimulatieNaamSchuifbalkStackPanel;

            ToepassenKnop SimulatieNaamToepassenKnop = new ToepassenKnop { BorderSetClass = BorderSet, Margin = FormatMarge.Rond(0) };

            Button SimulatieNaamSelecterenKnop = new Button() { Content = "Bladeren", Margin = FormatMarge.Links(20) };

            SimulatieNaamSelecterenKnop.Click += (Afzender, e) =>
            {
                // RootFolder limits the folder tree shown to the Program Files folder and what
                // lies below it.
                System.Windows.Forms.FolderBrowserDialog FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    Description = "Klik op de map.",
                    RootFolder = System.Environment.SpecialFolder.ProgramFiles,
                    ShowNewFolderButton = false
                };

                System.Windows.Forms.DialogResult Resultaat = FolderBrowserDialog.ShowDialog();

                if (Resultaat == System.Windows.Forms.DialogResult.OK)
                {
                    DockPanel Parent = (DockPanel)((Button)Afzender).Parent;
                    TextBox TextBox = (TextBox)System.Windows.LogicalTreeHelper.FindLogicalNode(Parent, "SimulatieNaamTextBox");
                    TextBox.Text = FolderBrowserDialog.SelectedPath;
                }
            };

            StackPanel.Children.Add(new DockPanel
            {
                Margin = FormatMarge.Rand(10, 10, 5, 10),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Children =
                {
                    SimulatieNaamTekstBlok,
                    SimulatieNaamTextBox,
                    SimulatieNaamSelecterenKnop
                }
            });

            StackPanel.Children.Add(SimulatieNaamToepassenKnop);

            // The extra panel is added last, so it sits under the apply button.
            StackPanel.Children.Add(SimulatieNaamSchuifbalkStackPanel);

            return StackPanel;
        }
    }
}
