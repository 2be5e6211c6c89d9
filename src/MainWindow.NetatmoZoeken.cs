/*
 * Finds Netatmo rain stations from the public API inside the visible map area, picks a limited set
 * for a table, and compares each picked station's rainfall with radar rainfall for its grid cell.
 * Stations from getpublicdata are collected in ViewModel.NetatmoStations, and the nearest reliable
 * ones up to the configured count are flagged Tabel and given a radar cell and a municipality
 * code. For each flagged station the radar series of its cell is read from a local or temp file or
 * downloaded, and the station's own readings come from getmeasure. Readings are spread over
 * 5-minute intervals, from which window maxima, a total and a coverage factor are derived, and
 * failures leave a message in NetatmoError.
 */
using DotSpatial.Projections;
using Itenso.TimePeriod;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NGif;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;
using DataGrid = System.Windows.Controls.DataGrid;
using DragEventArgs = System.Windows.DragEventArgs;
using GroupBox = System.Windows.Controls.GroupBox;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using Menu = System.Windows.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Page = System.Windows.Controls.Page;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RadioButton = System.Windows.Controls.RadioButton;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextBox = System.Windows.Controls.TextBox;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
		#region Netatmo
		/// <summary>
		/// Runs as a DoWork handler off the UI thread, so reading the map centre, adding stations
		/// and setting the table source all go through Dispatcher.Invoke.
		/// </summary>
		private void NetatmoZoeken(object sender, DoWorkEventArgs e)
		{
			VoortgangsDialoog.SetProgress(0);

			// Running number given to stations after the final sort, starting at 1.
			int Nummer = 1;

			// The period length in hours is clamped to 1..72, which bounds both the getmeasure
			// window and the radar walk below.
			if (ViewModel.NetatmoInstellingen.Duur > 72)
			{
				ViewModel.NetatmoInstellingen.Duur = 72;
			}

			if (ViewModel.NetatmoInstellingen.Duur < 1)
			{
				ViewModel.NetatmoInstellingen.Duur = 1;
			}

			if (ViewModel.NetatmoAuth != null)
			{
				// The visible map rectangle is sent as the search box, in invariant culture so
				// decimals always use a dot.
				double northLatitude = NetatmoKaart.BoundingRectangle.Northeast.Latitude;
				double eastLongitude = NetatmoKaart.BoundingRectangle.Northeast.Longitude;
				double southLatitude = NetatmoKaart.BoundingRectangle.Southwest.Latitude;
				double westLongitude = NetatmoKaart.BoundingRectangle.Southwest.Longitude;

				IRestResponse Response = null;

				try
				{
					var Client = new RestClient("https://api.netatmo.com/api/getpublicdata");
					var Request = new RestRequest(Method.POST);
					Request.AddHeader("cache-control", "no-cache");
					Request.AddHeader("content-type", "application/x-www-form-urlencoded");
					Request.AddParameter("application/x-www-form-urlencoded", "access_token=" + ViewModel.NetatmoAuth.access_token + "&lat_ne=" + northLatitude.ToString(CultureInfo.InvariantCulture) + "&lon_ne=" + eastLongitude.ToString(CultureInfo.InvariantCulture) + "&lat_sw=" + southLatitude.ToString(CultureInfo.InvariantCulture) + "&lon_sw=" + westLongitude.ToString(CultureInfo.InvariantCulture) + "&required_data=rain&filter=false", ParameterType.RequestBody);
					Response = Client.Execute(Request);
				}
				catch(Exception)
				{
					// If the request fails, Response stays null and the parsing below ends in its
					// own catch.
					NetatmoError = "Netatmo stations laden mislukt.";
				}

				try
				{
					// Takes the value of the root object's last property and walks its children,
					// one per station.
					foreach (JToken Station in JObject.Parse(Response.Content).Last.First.Children())
					{
						bool Betrouwbaar = true;

						// A station on the blacklist is still listed but marked unreliable, which
						// sorts it after reliable ones when the table set is chosen.
						if (ViewModel.NetatmoBlacklist.Where(Parameter => Parameter.ID.Equals((string)Station.SelectToken("_id"))).FirstOrDefault() != null)
						{
							Betrouwbaar = false;
						}

						// The API's location array holds longitude at index 0 and latitude at
						// index 1.
						NetatmoStation NetatmoStation = new NetatmoStation()
						{
							ID = (string)Station.SelectToken("_id"),
							Breedtegraad = (string)Station.SelectToken("place.location[1]"),
							Lengtegraad = (string)Station.SelectToken("place.location[0]"),
							Betrouwbaar = Betrouwbaar
						};

						double.TryParse(NetatmoStation.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Latitude);
						double.TryParse(NetatmoStation.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Longitude);

						// A one-point LocationRect is used to test that the station lies inside
						// the current map view; others are ignored.
						if (NetatmoKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { new Location(Latitude, Longitude) })))
						{
							Dispatcher.Invoke(() =>
							{
								// Afstand is given the map centre and the station's coordinate
								// strings; the map is read on the UI thread.
								NetatmoStation.Afstand = Afstand(NetatmoKaart.Center.Latitude.ToString(CultureInfo.InvariantCulture), NetatmoKaart.Center.Longitude.ToString(CultureInfo.InvariantCulture), NetatmoStation.Breedtegraad, NetatmoStation.Lengtegraad);
							});

							foreach (JToken Measure in Station.SelectToken("measures").Children())
							{
								// Only modules whose first measure entry carries a non-empty
								// rain_24h count as rain gauges.
								if (!string.IsNullOrWhiteSpace((string)Measure.First.SelectToken("rain_24h")))
								{
									// The module id is the third dot-separated segment of the
									// measure token's JSON path.
									NetatmoStation.Module = Measure.Path.Split('.')[2];

									// A station already in the collection by ID is not added
									// again, so repeated searches do not duplicate entries.
									int Bestaand = ViewModel.NetatmoStations.Where(Parameter => Parameter.ID.Equals(NetatmoStation.ID)).Count();

									if (Bestaand.Equals(0))
									{
										Dispatcher.Invoke(() =>
										{
											ViewModel.NetatmoStations.Add(NetatmoStation);
										});
									}
								}
							}
						}
					}

					// If the setting is not a number, Aantal is 0, Take selects no station and the
					// maximum counts as reached whenever any station was found.
					int.TryParse(ViewModel.Instellingen.NetatmoStations, out int Aantal);

					bool MaximumBereikt = false;

					if (ViewModel.NetatmoStations.Count > Aantal)
					{
						MaximumBereikt = true;
					}

					// Reliable stations come first, then by ascending distance, and only the first
					// Aantal are flagged for the table.
					foreach (NetatmoStation NetatmoStation in ViewModel.NetatmoStations.OrderByDescending(Parameter => Parameter.Betrouwbaar).ThenBy(Parameter => Parameter.Afstand).Take(Aantal))
					{
						NetatmoStation.Tabel = true;

						ProjectionInfo Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
						// Polar stereographic projection about the north pole with true scale at
						// 60°; the ellipsoid axes are given in kilometres, so projected
						// coordinates come out in kilometres.
						ProjectionInfo Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

						double.TryParse(NetatmoStation.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Latitude);
						double.TryParse(NetatmoStation.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Longitude);

						// Input order is longitude, latitude; ReprojectPoints overwrites XY with
						// the projected x and y.
						double[] XY = new double[] { Longitude, Latitude };
						double[] Z = new double[1];

						Reproject.ReprojectPoints(XY, Z, Wgs84, Radar, 0, 1);

						// X is built from the projected y and Y from the projected x, floored to
						// integer cell indices that match RadarVakken and the radar file names.
						NetatmoStation.X = (int)Math.Floor(Math.Abs(XY[1] + 3650));
						NetatmoStation.Y = (int)Math.Floor(XY[0]);

						// The first municipality owning a radar cell at (X, Y) gives the station's
						// code; without a match the station ID is used.
						Gemeente Gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(NetatmoStation.X) && SubParameter.Y.Equals(NetatmoStation.Y)).Count() > 0).FirstOrDefault();

						string Code = NetatmoStation.ID;

						if (Gemeente != null)
						{
							RadarVak RadarVak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals(NetatmoStation.X) && Parameter.Y.Equals(NetatmoStation.Y)).FirstOrDefault();

							if (RadarVak != null)
							{
								Code = Gemeente.Code;

								if (!string.IsNullOrWhiteSpace(RadarVak.Kern))
								{
									// A cell with a Kern gets it appended in parentheses, e.g.
									// "code (Kern)".
									Code = Code + " (" + RadarVak.Kern + ")";
								}
							}
						}

						NetatmoStation.Code = Code;
					}

					char[] Spatie = new char[] { ' ' };

					int XVorige = 0;
					int YVorige = 0;

					List<double> RadarNeerslagen = new List<double>();

					// Sorting by X then Y puts stations in the same radar cell next to each other,
					// so a cell's radar series is read once and reused for the following stations
					// in that cell.
					foreach(NetatmoStation Station in ViewModel.NetatmoStations.Where(Parameter => Parameter.Tabel).OrderBy(Parameter => Parameter.X).ThenBy(Parameter => Parameter.Y))
					{
						if (!(Station.X.Equals(XVorige) && (Station.Y.Equals(YVorige))))
						{
							XVorige = Station.X;
							YVorige = Station.Y;

							RadarNeerslagen = new List<double>();

							string Bestandsnaam = XVorige + "_" + YVorige;
							string Bestandslocatie = string.Empty;

							string Bestandstekst = string.Empty;

							// Radar is only read when the whole period lies inside the dataset's
							// date range; otherwise a new cell keeps an empty list and its
							// stations get no radar total.
							if (ViewModel.NetatmoInstellingen.Datum >= ViewModel.Instellingen.Dataset.DatumBegin && ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur) <= ViewModel.Instellingen.Dataset.WebDatumEind)
							{
								try
								{
									if (!string.IsNullOrWhiteSpace(ViewModel.Instellingen.LokaleDirectory))
									{
										// Local layout is directory/dataset
										// code/year/month/X_Y.txt, with the month not zero-padded;
										// a missing file is downloaded from the same relative path
										// under WebCode but not saved.
										Bestandslocatie = Path.Combine(ViewModel.Instellingen.LokaleDirectory, ViewModel.Instellingen.Dataset.Code, ViewModel.NetatmoInstellingen.Datum.Year.ToString(), ViewModel.NetatmoInstellingen.Datum.Month.ToString(), Bestandsnaam + ".txt");
									
										if(File.Exists(Bestandslocatie))
										{
											Bestandstekst = File.ReadAllText(Bestandslocatie);
										}
										else
										{
											using (WebClient Webclient = new WebClient())
											{
												Bestandstekst = Webclient.DownloadString(ViewModel.Instellingen.Dataset.WebCode + "/" + ViewModel.NetatmoInstellingen.Datum.Year.ToString() + "/" + ViewModel.NetatmoInstellingen.Datum.Month.ToString() + "/" + Bestandsnaam + ".txt");
											}
										}
									}
									else
									{
										// Without a local directory the temp folder under the
										// projects directory is tried before downloading.
										Bestandslocatie = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "temp", ViewModel.Instellingen.Dataset.Code, ViewModel.NetatmoInstellingen.Datum.Year.ToString(), ViewModel.NetatmoInstellingen.Datum.Month.ToString(), Bestandsnaam + ".txt");

										if (File.Exists(Bestandslocatie))
										{
											Bestandstekst = File.ReadAllText(Path.Combine(Bestandslocatie));
										}
										else
										{
											using (WebClient Webclient = new WebClient())
											{
												Bestandstekst = Webclient.DownloadString(ViewModel.Instellingen.Dataset.WebCode + "/" + ViewModel.NetatmoInstellingen.Datum.Year.ToString() + "/" + ViewModel.NetatmoInstellingen.Datum.Month.ToString() + "/" + Bestandsnaam + ".txt");
											}
										}
									}

									string[] Regel = Bestandstekst.Split(Spatie, StringSplitOptions.RemoveEmptyEntries);

									// The radar series starts at 00:00 on the first of the
									// period's month, each token normally covering one 5-minute
									// step.
									DateTime Datum = new DateTime(ViewModel.NetatmoInstellingen.Datum.Year, ViewModel.NetatmoInstellingen.Datum.Month, 1);

									int Teller = 0;

									// For example, a period of 3 Jan 10:00 with Duur 2 walks from
									// 1 Jan 00:00 to 12:00 and keeps the 24 values in [10:00,
									// 12:00).
									while (Datum < ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur))
									{
										// True at 00:00 on the first of a month, including the
										// starting one, so that month's file is loaded and the
										// token index restarts at 0 when the period crosses into a
										// new month.
										if (Datum.AddMinutes(-5).Month != Datum.Month)
										{
											Bestandstekst = string.Empty;

											if (!string.IsNullOrWhiteSpace(ViewModel.Instellingen.LokaleDirectory))
											{
												Bestandslocatie = Path.Combine(ViewModel.Instellingen.LokaleDirectory, ViewModel.Instellingen.Dataset.Code, Datum.Year.ToString(), Datum.Month.ToString(), Bestandsnaam + ".txt");
												
												if(File.Exists(Bestandslocatie))
												{
													Bestandstekst = File.ReadAllText(Bestandslocatie);
												}
												else
												{
													using (WebClient Webclient = new WebClient())
													{
														Bestandstekst = Webclient.DownloadString(ViewModel.Instellingen.Dataset.WebCode + "/" + Datum.Year.ToString() + "/" + Datum.Month.ToString() + "/" + Bestandsnaam + ".txt");
													}
												}
											}
											else
											{
												Bestandslocatie = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "temp", ViewModel.Instellingen.Dataset.Code, Datum.Year.ToString(), Datum.Month.ToString(), Bestandsnaam + ".txt");
												
												if (File.Exists(Bestandslocatie))
												{
													Bestandstekst = File.ReadAllText(Path.Combine(Bestandslocatie));
												}
												else
												{
													using (WebClient Webclient = new WebClient())
													{
														Bestandstekst = Webclient.DownloadString(ViewModel.Instellingen.Dataset.WebCode + "/" + Datum.Year.ToString() + "/" + Datum.Month.ToString() + "/" + Bestandsnaam + ".txt");
													}
												}
											}

											Regel = Bestandstekst.Split(Spatie, StringSplitOptions.RemoveEmptyEntries);

											Teller = 0;
										}

										// An unparsable token counts as 0; running past the last
										// token throws and is caught below.
										double.TryParse(Regel[Teller], NumberStyles.Any, CultureInfo.InvariantCulture, out double RadarNeerslag);

										// A negative token -n stands for n zero steps; "-3" at
										// 00:00 covers 00:00, 00:05 and 00:10 and moves the time
										// on 15 minutes.
										if (RadarNeerslag < 0)
										{
											for (int X = 0; X < Math.Abs(RadarNeerslag); X++)
											{
												// Only steps inside [start, start + Duur) are kept,
												// so the list holds exactly one value per 5 minutes
												// of the period.
												if (Datum >= ViewModel.NetatmoInstellingen.Datum && Datum < ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur))
												{
													RadarNeerslagen.Add(0);
												}

												Datum = Datum.AddMinutes(5);
											}
										}
										else
										{
											if (Datum >= ViewModel.NetatmoInstellingen.Datum && Datum < ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur))
											{
												RadarNeerslagen.Add(RadarNeerslag);
											}

											Datum = Datum.AddMinutes(5);
										}

										Teller++;
									}
								}
								catch
								{
									// A failed or short file leaves no radar total for this cell,
									// rather than a partial one.
									RadarNeerslagen = new List<double>();
								}
							}
						}

						if (RadarNeerslagen.Count > 0)
						{
							// The radar sum is divided by 10000 to match the station's scale, the
							// same factor the coverage calculation uses.
							Station.RadarNeerslag = RadarNeerslagen.Sum() / 10000;
						}

						// Holds the last step_time parsed, which is reused after the loop to size
						// the last reading's range.
						int Tijdstap = 0;

						var Client = new RestClient("https://api.netatmo.com/api/getmeasure");
						var Request = new RestRequest(Method.POST);
						Request.AddHeader("cache-control", "no-cache");
						Request.AddHeader("content-type", "application/x-www-form-urlencoded");
						// The requested window runs 15 minutes before the period to 15 minutes
						// after it, so readings covering the period edges are included.
						Request.AddParameter("application/x-www-form-urlencoded", "access_token=" + ViewModel.NetatmoAuth.access_token + "&device_id=" + Station.ID + "&module_id=" + Station.Module + "&scale=max&type=rain&date_begin=" + ToUnixTime(ViewModel.NetatmoInstellingen.Datum.AddMinutes(-15)).ToString(CultureInfo.InvariantCulture) + "&date_end=" + ToUnixTime(ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur).AddMinutes(15)).ToString(CultureInfo.InvariantCulture), ParameterType.RequestBody);
						IRestResponse MeasureResponse = Client.Execute(Request);

						// Walks the children of the root's first property; in an error response
						// that is the error object, whose message and code entries are skipped.
						foreach (JToken Measure in JObject.Parse(MeasureResponse.Content).First.First.Children())
						{
							if (!Measure.Path.Equals("error.message") && !Measure.Path.Equals("error.code"))
							{
								int.TryParse((string)Measure["beg_time"], NumberStyles.Any, CultureInfo.InvariantCulture, out int BeginTijd);
								int.TryParse((string)Measure["step_time"], NumberStyles.Any, CultureInfo.InvariantCulture, out Tijdstap);

								int Nummering = 0;

								foreach (JToken Value in Measure["value"].Children())
								{
									// Each reading's time is the block's begin plus step times its
									// position, e.g. beg_time 1000 with step 300 gives 1600 for
									// the third value.
									DateTime Tijdstip = FromUnixTime(BeginTijd + (Tijdstap * Nummering));

									// Readings after the period end are dropped; Nummering then
									// stops growing, so every later value in the block is dropped
									// too.
									if (Tijdstip <= ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur))
									{
										double.TryParse((string)Value[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double Neerslag);

										// A reading of 65535 is counted as 0 in both the total and
										// the split.
										if (Neerslag.Equals(65535))
										{
											Neerslag = 0;
										}

										// Readings from the 15 minutes before the period only
										// count in the split below, not in the total.
										if (Tijdstip >= ViewModel.NetatmoInstellingen.Datum)
										{
											Station.Neerslag = Station.Neerslag + Neerslag;
										}
										Station.BronWaarden.Add(new RegenmeterWaarde() { Datum = Tijdstip, Neerslag = Neerslag });

										Nummering++;
									}
								}
							}
						}

						// Each reading covers the time up to the next reading, e.g. readings at
						// 10:00, 10:05 and 10:12 give ranges 10:00–10:05 and 10:05–10:12.
						for (int i = 0; i < Station.BronWaarden.Count - 1; i++)
						{
							TimeRange DatumRange = new TimeRange(Station.BronWaarden[i].Datum, Station.BronWaarden[i + 1].Datum);

							Station.BronWaarden[i].DatumRange = DatumRange;
						}

						if (Station.BronWaarden.Count > 0)
						{
							// Without a step_time in the response, the length of the
							// second-to-last range is used. With one value there is none, and
							// one 5-minute step is used.
							if (Tijdstap.Equals(0))
							{
								Tijdstap = Station.BronWaarden.Count > 1 ? (int)Station.BronWaarden[Station.BronWaarden.Count - 2].DatumRange.Duration.TotalSeconds : 300;
							}

							// The last reading has no successor, so its range is one step long.
							Station.BronWaarden.LastOrDefault().DatumRange = new TimeRange(Station.BronWaarden.LastOrDefault().Datum, Station.BronWaarden.LastOrDefault().Datum.AddSeconds(Tijdstap));

							DateTime Datum = ViewModel.NetatmoInstellingen.Datum;
							// 35 leading zeros let the longest look-back of 35 intervals index the
							// list from the first interval; Index always equals the list's count
							// before each add.
							int Index = 35;

							List<double> StationNeerslagen = new List<double>();

							for (int X = 0; X < 35; X++)
							{
								StationNeerslagen.Add(0);
							}

							while (Datum < ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur))
							{
								DateTime DatumNext = Datum.AddMinutes(5);
								TimeRange RadarRange = new TimeRange(Datum, DatumNext);

								double IntervalNeerslag = 0;

								// Each overlapping reading contributes in proportion to the
								// overlap, e.g. 0.6 over 10:00–10:10 adds 0.3 to the interval
								// 10:05–10:10.
								foreach (RegenmeterWaarde BronWaarde in Station.BronWaarden.Where(Parameter => Parameter.DatumRange.OverlapsWith(RadarRange)))
								{
									IntervalNeerslag = IntervalNeerslag + ((BronWaarde.Neerslag * BronWaarde.DatumRange.GetIntersection(RadarRange).Duration.TotalSeconds) / BronWaarde.DatumRange.Duration.TotalSeconds);
								}

								if (IntervalNeerslag > Station.M5)
								{
									Station.M5 = IntervalNeerslag;
								}

								// The window sum grows cumulatively: with the 2, 5, 11, 23 and 35
								// previous intervals added it spans 15, 30, 60, 120 and 180
								// minutes, and each stage updates its maximum.
								double VensterSom = IntervalNeerslag;

								for (int X = 1; X < 3; X++)
								{
									VensterSom = VensterSom + StationNeerslagen[Index - X];
								}

								if (VensterSom > Station.M15)
								{
									Station.M15 = VensterSom;
								}

								for (int X = 3; X < 6; X++)
								{
									// Adds intervals 3 to 5 back, making a 6-step (30-minute)
									// window.
									VensterSom = VensterSom + StationNeerslagen[Index - X];
								}

								if (VensterSom > Station.M30)
								{
									Station.M30 = VensterSom;
								}

								for (int X = 6; X < 12; X++)
								{
									// Adds intervals 6 to 11 back, making a 12-step (60-minute)
									// window.
									VensterSom = VensterSom + StationNeerslagen[Index - X];
								}

								if (VensterSom > Station.M60)
								{
									Station.M60 = VensterSom;
								}

								for (int X = 12; X < 24; X++)
								{
									// Adds intervals 12 to 23 back, making a 24-step (120-minute)
									// window.
									VensterSom = VensterSom + StationNeerslagen[Index - X];
								}

								if (VensterSom > Station.M120)
								{
									Station.M120 = VensterSom;
								}

								for (int X = 24; X < 36; X++)
								{
									// Adds intervals 24 to 35 back, making a 36-step (180-minute)
									// window; near the period start, missing history counts as the
									// seeded zeros.
									VensterSom = VensterSom + StationNeerslagen[Index - X];
								}

								if (VensterSom > Station.M180)
								{
									Station.M180 = VensterSom;
								}

								// Waarden gets one 5-minute value per interval of the period, in
								// time order.
								Station.Waarden.Add(new RegenmeterWaarde() { Datum = Datum, Neerslag = IntervalNeerslag });
								Datum = DatumNext;

								StationNeerslagen.Add(IntervalNeerslag);

								Index++;
							}

							int Teller = 0;

							if (Station.RadarNeerslag.HasValue)
							{
								// The coverage factor is 100 × (1 − half the summed absolute
								// difference / mean of both totals). For example, radar total
								// 20000 and station total 2 (× 10000 = 20000) give a mean of
								// 20000. Differences summing to 4000 are halved to 2000, giving (1
								// − 0.1) × 100 = 90. With both totals zero the factor stays
								// unknown (-1).
								double GemiddeldeNeerslag = (RadarNeerslagen.Sum() + StationNeerslagen.Sum() * 10000) / 2;

								double VerschilRadarNeerslag = 0;

								foreach (double RadarNeerslag in RadarNeerslagen)
								{
									// The i-th radar value is paired with StationNeerslagen[i +
									// 35], skipping the seeded zeros, so both refer to the same
									// 5-minute interval from the period start.
									VerschilRadarNeerslag = VerschilRadarNeerslag + Math.Abs((StationNeerslagen[Teller + 35] * 10000) - RadarNeerslag);

									Teller++;
								}

								VerschilRadarNeerslag = VerschilRadarNeerslag / 2;

								Station.BedekkingFactor = GemiddeldeNeerslag > 0 ? (int)((1 - (VerschilRadarNeerslag / GemiddeldeNeerslag)) * 100) : -1;
							}
						}
					}

					// All stations are re-sorted with table stations first and then by descending
					// station total, replacing the collection.
					ViewModel.NetatmoStations = new ObservableCollection<NetatmoStation>(ViewModel.NetatmoStations.OrderByDescending(Parameter => Parameter.Tabel).ThenByDescending(Parameter => Parameter.Neerslag));

					foreach (NetatmoStation NetatmoStation in ViewModel.NetatmoStations)
					{
						// Numbers follow the new order, starting at 1.
						NetatmoStation.Nummer = Nummer;
						Nummer++;
					}

					Dispatcher.Invoke(() =>
					{
						// The table only shows the stations flagged for it.
						NetatmoTabel.ItemsSource = new ObservableCollection<NetatmoStation>(ViewModel.NetatmoStations.Where(Parameter => Parameter.Tabel));
					});

					if (MaximumBereikt)
					{
						// Set only after a successful run, so the user sees that the configured
						// count cut off more stations.
						NetatmoError = "Maximum aantal stations bereikt.";
					}
				}
				catch (Exception)
				{
					// Any exception while parsing or measuring stops the remaining stations, and
					// the table is not refreshed.
					NetatmoError = "Netatmo stations lezen mislukt.";
				}
			}
			else
			{
				// Without authentication no request is made.
				NetatmoError = "Netatmo authenticatie mislukt.";
			}
		}
        #endregion
    }
}
