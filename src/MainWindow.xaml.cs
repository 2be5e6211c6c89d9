using System.Linq;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using RestSharp;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Net.NetworkInformation;
using Point = System.Windows.Point;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using DotSpatial.Projections;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;

namespace ValneMex {
	public partial class MainWindow : MetroWindow {
		public ViewModel ViewModel;
		public ProgressDialogController VoortgangsDialoog;
		private Microsoft.Office.Interop.Excel.Application ExcelApplicatie;
		private Microsoft.Office.Interop.Excel.Workbook Werkboek;
		private Microsoft.Office.Interop.Excel.Worksheet Sheet;
		private BedekkingFactor BedekkingFactorWindow;
		private Logboek Logboek;
		private System.Timers.Timer Stopwatch = new System.Timers.Timer ();
		private int AsIndex;
		private bool RadarOverride;
		private bool RadarActief;
		private bool LoadedOverride;
		private bool NeerslagLegendaGewijzigd;
		private bool FrequentieLegendaGewijzigd;
		private bool BedekkingLegendaGewijzigd;
		private bool ArgumentStart;
		private bool Offline;
		private bool Online;
		private bool Open;
		private string NetatmoError;
		private string NeerslagReeksPad;
		private string LogPad = Path.Combine (Path.GetTempPath (), "ValneMex.log");
		/// <summary>
		/// Centre the maps return to when no municipality is chosen (the RD origin, Amersfoort).
		/// </summary>
		private Location Nederland = new Location (52.15616055555555, 5.38763888888889);

		/// <summary>
		/// Tab indexes of RadarInstellingen.Filter and views of RadarInstellingen.DataFilter as
		/// FactorenCheck compares them: tab 0 is the overview, view 0 the rainfall and view 2
		/// the factors.
		/// </summary>
		private static class Filter {
			internal const int Overzicht = 0;
		}
		private static class DataFilter {
			internal const int Neerslag = 0;
			internal const int Factoren = 2;
		}

		/// <summary>
		/// One counted cell and its municipality, drawn by TekenVakgebied.
		/// </summary>
		private sealed partial class VakTekening {
			internal RadarVak Vak;
			internal VakGemeente VakGemeente;
		}
		private sealed class VakGemeente {
			internal Gemeente Gemeente;
			internal MainWindow Venster;
		}

		/// <summary>
		/// Builds the window on a new ViewModel and fills the settings from the stored user
		/// settings; the data itself is read once the window has loaded.
		/// </summary>
		public MainWindow () {
			Window = this;
			ViewModel = new ViewModel ();
			DataContext = ViewModel;

			Properties.Settings Instellingen = Properties.Settings.Default;
			ViewModel.Instellingen.ProjectenDirectory = Instellingen.ProjectenDirectory;
			ViewModel.Instellingen.LokaleDirectory = Instellingen.LokaleDirectory;
			ViewModel.Instellingen.NetatmoID = Instellingen.NetatmoID;
			ViewModel.Instellingen.NetatmoSecret = Instellingen.NetatmoSecret;
			ViewModel.Instellingen.NetatmoToken = Instellingen.NetatmoToken;
			ViewModel.Instellingen.NetatmoRefresh = Instellingen.NetatmoRefresh;
			ViewModel.Instellingen.NetatmoStations = Instellingen.NetatmoStations;
			// The stored token is taken over with the expiry and date it was saved with, as
			// NetatmoAuthenticatie stored them.
			if (!string.IsNullOrWhiteSpace (Instellingen.NetatmoToken) && !string.IsNullOrWhiteSpace (Instellingen.NetatmoRefresh)) {
				ViewModel.NetatmoAuth = new NetatmoAuth () { access_token = Instellingen.NetatmoToken, refresh_token = Instellingen.NetatmoRefresh, expires_in = Instellingen.NetatmoExpires, Datum = Instellingen.NetatmoDatum };
			}
			ViewModel.Instellingen.NetatmoOpen = !string.IsNullOrWhiteSpace (Instellingen.NetatmoID) && !string.IsNullOrWhiteSpace (Instellingen.NetatmoSecret) && !string.IsNullOrWhiteSpace (Instellingen.NetatmoToken) && !string.IsNullOrWhiteSpace (Instellingen.NetatmoRefresh);
			ViewModel.RadarInstellingen.Doorzichtigheid = Instellingen.KaartDoorzichtigheid;
			ViewModel.RadarInstellingen.RadarAs = Instellingen.RadarAs;
			ViewModel.RadarInstellingen.Eenheid = Instellingen.Eenheid;
			AsIndex = ViewModel.Assen.IndexOf (ViewModel.RadarInstellingen.AsSelectie);
			// Filled before the view exists, so no TextChanged handler saves a half-filled set.
			InitializeComponent ();
			foreach (Map Kaart in new[] { NetatmoKaart, BuienKaart, RadarGebeurtenissenKaart, ZoekopdrachtenKaart }) {
				Kaart.Center = Nederland;
				Kaart.ZoomLevel = 7.25;
			}
		}

		/// <summary>
		/// Reads the fixed data, then shows the terms until this version's terms were accepted;
		/// VoorwaardenAccepteren goes on with VersieControle from there.
		/// </summary>
		private void WindowLoaded (object sender, RoutedEventArgs e) {
			GemeentenLaden ();
			MeldingenLaden ();
			if (VoorwaardenGeaccepteerd) {
				VersieControle ();
			}
			else {
				Menu.SelectedItem = Voorwaarden;
			}
		}

		/// <summary>
		/// Whether the terms of this version were accepted; until then only the terms page can be
		/// reached.
		/// </summary>
		private bool VoorwaardenGeaccepteerd => ViewModel.Instellingen.VersieNummer.Equals (Properties.Settings.Default.Voorwaarden);

		/// <summary>
		/// Runs once the terms of this version are accepted: opens the project directory, online
		/// when a network is available, and then handles a file given on the command line.
		/// </summary>
		private void VersieControle () {
			OpenValnemex (NetworkInterface.GetIsNetworkAvailable ());

			// A .valnemex file is opened on the radar tab, where ArgumentTest starts the search;
			// any other file is read as a rain-gauge series once the radar cells are in.
			string Argumenten = (System.Windows.Application.Current as App).Arguments;
			if (!string.IsNullOrWhiteSpace (Argumenten)) {
				ArgumentStart = true;
				if (Argumenten.Contains (".valnemex")) {
					BestandOpenen (Argumenten);
				}
				else {
					NeerslagReeksPad = Argumenten;
					NeerslagReeksZoekgebied (Argumenten);
				}
				Menu.SelectedItem = Radarmetingen;
			}
		}

		/// <summary>
		/// (Re)reads everything that lives in the projects directory: datasets and their periods,
		/// legends, count filters, saved showers, events and searches, and the Netatmo blacklist.
		/// </summary>
		private void OpenValnemex (bool Online) {
			this.Online = Online;
			LoadedOverride = false;
			foreach (Dataset Dataset in ViewModel.Datasets) {
				Dataset.GrondEchos.Clear ();
			}
			ViewModel.Buien.Clear ();
			ViewModel.RadarGebeurtenissen.Clear ();
			ViewModel.NetatmoZoekopdrachten.Clear ();

			DatasetsLaden ();
			LegendasLaden ();
			HistogramFiltersLaden ();
			DatasetSelecteren (Properties.Settings.Default.Dataset);
			BuienInlezen ();
			RadarGebeurtenissenInlezen ();
			NetatmoZoekopdrachtenInlezen ();
			BuienTekenen ();
			RadarGebeurtenissenTekenen ();
			NetatmoZoekopdrachtenTekenen ();
			NetatmoBlacklistLaden ();

			Open = true;
			LoadedOverride = true;
		}

		/// <summary>
		/// Reads the municipalities from datasets\gemeenten.txt, one radar cell a line:
		/// gemeente-CBS;gemeente;kern-CBS;kern;X;Y;bebouwd (1 or 0). The corners are computed as in
		/// RadarVakkenLaden; Breedtegraad and Lengtegraad of a municipality are sums over its cells.
		/// </summary>
		private void GemeentenLaden () {
			string Bestand = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "datasets", "gemeenten.txt");
			if (File.Exists (Bestand)) {
				ProjectionInfo Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
				ProjectionInfo Polar = ProjectionInfo.FromProj4String ("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
				foreach (string Regel in File.ReadAllLines (Bestand)) {
					string[] Data = Regel.Split (';');
					int.TryParse (Data[4], out int X);
					int.TryParse (Data[5], out int Y);

					Gemeente Gemeente = ViewModel.Gemeenten.Where (Parameter => Parameter.CBS.Equals (Data[0])).FirstOrDefault ();
					if (Gemeente == null) {
						Gemeente = new Gemeente () { CBS = Data[0], Code = Data[0], Omschrijving = Data[1] };
						ViewModel.Gemeenten.Add (Gemeente);
					}
					if (!string.IsNullOrWhiteSpace (Data[3]) && !Gemeente.Kernen.Any (Parameter => Parameter.CBS.Equals (Data[2]))) {
						Gemeente.Kernen.Add (new Kern () { CBS = Data[2], Omschrijving = Data[3] });
					}

					double[] Midden = new double[] { Y + 0.5, X * -1 - 3650.5 };
					double[] NW = new double[] { Y, X * -1 - 3651d };
					double[] SW = new double[] { Y + 1d, X * -1 - 3651d };
					double[] SE = new double[] { Y + 1d, X * -1 - 3650d };
					double[] NE = new double[] { Y, X * -1 - 3650d };
					foreach (double[] Punt in new[] { Midden, NW, SW, SE, NE }) {
						Reproject.ReprojectPoints (Punt, new double[1], Polar, Wgs84, 0, 1);
					}

					bool Bebouwd = Data[6].Equals ("1");
					Gemeente.RadarVakken.Add (new RadarVak () {
						X = X,
						Y = Y,
						XY = X + "_" + Y,
						Lengtegraad = Midden[0],
						Breedtegraad = Midden[1],
						NW = NW,
						SW = SW,
						SE = SE,
						NE = NE,
						Bebouwd = Bebouwd,
						BebouwdString = Bebouwd ? "bebouwd" : "onbebouwd",
						GemeenteCBS = Gemeente.CBS,
						Gemeente = Gemeente.Omschrijving,
						KernCBS = Data[2],
						Kern = Data[3]
					});
					Gemeente.Breedtegraad += Midden[1];
					Gemeente.Lengtegraad += Midden[0];
					if (Bebouwd) {
						Gemeente.Bebouwd++;
					}
					else {
						Gemeente.Onbebouwd++;
					}
				}
			}
		}

		/// <summary>
		/// Reads every legend type in the format LegendaOpslaan writes: the defaults from the
		/// application folder, the user's own from the projects directory. The stored indexes
		/// pick the active legends.
		/// </summary>
		private void LegendasLaden () {
			LegendasLaden (ViewModel.NeerslagLegendas, "neerslag");
			LegendasLaden (ViewModel.FrequentieLegendas, "frequentie");
			LegendasLaden (ViewModel.BedekkingLegendas, "bedekking");
			LegendasLaden (ViewModel.HerhalingstijdLegendas, "herhalingstijd");
			ViewModel.RadarInstellingen.NeerslagLegenda = ViewModel.NeerslagLegendas.ElementAtOrDefault (Properties.Settings.Default.NeerslagLegenda) ?? ViewModel.NeerslagLegendas.FirstOrDefault ();
			ViewModel.RadarInstellingen.FrequentieLegenda = ViewModel.FrequentieLegendas.ElementAtOrDefault (Properties.Settings.Default.FrequentieLegenda) ?? ViewModel.FrequentieLegendas.FirstOrDefault ();
			ViewModel.RadarInstellingen.BedekkingLegenda = ViewModel.BedekkingLegendas.ElementAtOrDefault (Properties.Settings.Default.BedekkingLegenda) ?? ViewModel.BedekkingLegendas.FirstOrDefault ();
			ViewModel.RadarInstellingen.HerhalingstijdLegenda = ViewModel.HerhalingstijdLegendas.FirstOrDefault ();
		}

		private void LegendasLaden (ObservableCollection<Legenda> Legendas, string Type) {
			Legendas.Clear ();
			foreach (string Map in new[] { Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "legendas", Type), string.IsNullOrWhiteSpace (ViewModel.Instellingen.ProjectenDirectory) ? null : Path.Combine (ViewModel.Instellingen.ProjectenDirectory, "legendas", Type) }) {
				if (Directory.Exists (Map)) {
					foreach (string Bestand in Directory.GetFiles (Map, "*.txt")) {
						string[] Regels = File.ReadAllLines (Bestand);
						double.TryParse (Regels[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double Opacity);
						Legenda Legenda = new Legenda () { Naam = Path.GetFileNameWithoutExtension (Bestand), Default = Map.StartsWith (AppDomain.CurrentDomain.BaseDirectory), Opacity = Opacity };
						foreach (string Regel in Regels.Skip (1)) {
							string[] Data = Regel.Split (';');
							int.TryParse (Data[0], out int Grenswaarde);
							Legenda.Kleuren.Add (new RadarKleur () { Grenswaarde = Grenswaarde, Kleur = (Color)ColorConverter.ConvertFromString (Data[1]) });
						}
						Legendas.Add (Legenda);
					}
				}
			}
		}

		/// <summary>
		/// Reads a rain-gauge series given on the command line, the way RegenmeterImporteren reads
		/// a chosen file.
		/// </summary>
		private async void NeerslagReeksInlezen (string Pad) {
			ViewModel.RadarInstellingen.RegenmeterWaardenBron.Clear ();
			ViewModel.RadarInstellingen.RegenmeterWaarden.Clear ();
			VoortgangsDialoog = await ShowProgressMessage ("IMPORTEREN", "Bezig met het importeren vanuit Excel.");
			BackgroundWorker Regenmeterworker = new BackgroundWorker () { WorkerReportsProgress = false };
			Regenmeterworker.DoWork += ImporteerRegenmeter;
			Regenmeterworker.RunWorkerCompleted += ImporteerRegenmeterCompleet;
			Regenmeterworker.RunWorkerAsync (Pad);
		}

		/// <summary>
		/// Sets the search point and period from a rain-gauge series, read as ImporteerRegenmeter
		/// reads it: the gauge's coordinates from row 2, the readings' local times turned into UTC;
		/// the period runs over the days from the first to the last reading.
		/// </summary>
		private void NeerslagReeksZoekgebied (string Pad) {
			ExcelApplicatie = new Microsoft.Office.Interop.Excel.Application () { Visible = false, DisplayAlerts = false };
			Werkboek = ExcelApplicatie.Workbooks.Open (Pad);
			Sheet = Werkboek.Sheets[1];
			double Lengtegraad, Breedtegraad;
			double.TryParse ((Sheet.Cells[2, 2].Value2).ToString (CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out Lengtegraad);
			double.TryParse ((Sheet.Cells[2, 3].Value2).ToString (CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out Breedtegraad);
			TimeZoneInfo RadarTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById ("W. Europe Standard Time");
			string[] Formatters = new[] { "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			List<DateTime> Tijden = new List<DateTime> ();
			foreach (Microsoft.Office.Interop.Excel.Range Rij in Sheet.UsedRange.Rows) {
				DateTime Datum;
				if (DateTime.TryParseExact ((string)(Rij.Cells[1, 2].Value2)?.ToString (CultureInfo.InvariantCulture), Formatters, null, DateTimeStyles.None, out Datum)) {
					Tijden.Add (TimeZoneInfo.ConvertTimeToUtc (Datum, RadarTimeZoneInfo));
				}
			}
			Werkboek.Close ();
			ExcelApplicatie.Quit ();

			ViewModel.RadarInstellingen.Lengtegraad = Lengtegraad.ToString (CultureInfo.InvariantCulture);
			ViewModel.RadarInstellingen.Breedtegraad = Breedtegraad.ToString (CultureInfo.InvariantCulture);
			ViewModel.RadarInstellingen.DatumBegin = Tijden.Min ().Date;
			ViewModel.RadarInstellingen.DatumEind = Tijden.Max ().Date;
		}

		public Task<MessageDialogResult> ShowMessage (string title, string message) {
			return ShowMessage (title, message, MessageDialogStyle.Affirmative);
		}
		#region [Async]
		/// <summary>
		/// DoWork handler, so it runs off the UI thread; each eligible municipality is loaded one
		/// after another, in the order of ViewModel.Gemeenten.
		/// </summary>
		private void HistogramLaden (object sender, DoWorkEventArgs e) {
			// Only municipalities that are Actief and not yet Geladen are picked, so an empty list
			// or all loaded means no work.
			foreach (Gemeente Gemeente in ViewModel.Gemeenten.Where (Parameter => Parameter.Actief && !Parameter.Geladen)) {
				HistogramGemeenteLaden (Gemeente);
			}
		}
		#endregion
	}
}
