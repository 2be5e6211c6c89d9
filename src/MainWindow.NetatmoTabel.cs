/*
 * Fills the Netatmo table with the view model's stations whose Tabel flag is true.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace ValneMex
{
	public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
	{
		private void NetatmoTabelVullen()
		{
			// The filtered stations are copied once per call, so later list or flag changes need
			// another call.
			NetatmoTabel.ItemsSource = new ObservableCollection<NetatmoStation>(ViewModel.NetatmoStations.Where(Parameter => Parameter.Tabel));
		}
	}
}
