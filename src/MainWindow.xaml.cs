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

namespace ValneMex {
	public partial class MainWindow : MetroWindow {
		public ViewModel ViewModel;
		#region [Async]
		/// <summary>
		/// DoWork handler, so it runs off the UI thread; each eligible municipality is loaded one
		/// after another, in the order of ViewModel.Gemeenten.
		/// </summary>
		private void HistogramLaden (object sender, DoWorkEventArgs e) {
			// Only municipalities that are Actief and not yet Geladen are picked, so an empty list
			// or all loaded means no work.
			foreach (Gemeente x in ViewModel.Gemeenten.Where (Parameter => Parameter.Actief && !Parameter.Geladen)) {
				HistogramGemeenteLaden (x);
			}
		}
		#endregion
	}
}
