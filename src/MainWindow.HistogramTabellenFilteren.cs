/*
 * Filters radar histogram data for the active municipalities by a date window, a precipitation
 * threshold and the built-up setting, then fills four tables with the result. One pass per
 * municipality collects matching cell rows, municipality rows and overview rows. The Bebouwd and
 * Onbebouwd flags pick the N, B or O column family, and NG, BG or OG for the overview. Next, rows
 * without a Kern get numbers in order, and each row with a Kern takes the number of the row that
 * shares its GebeurtenisIndex. Cell rows are then clipped to the visible map, all collections are
 * bound to their tables, and the two municipality sort methods run last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using NGif;
using Newtonsoft.Json;
using RestSharp;

namespace ValneMex {
    public partial class MainWindow : MetroWindow {
        /// <summary>
        /// Reads its inputs from ViewModel.Gemeenten and ViewModel.RadarInstellingen and rebuilds
        /// every collection from empty on each call. Calling it again after a setting changes
        /// replaces what the tables showed before. It returns nothing; its results are the Index
        /// values it assigns and the ItemsSource of each table.
        /// </summary>
        private void HistogramTabellenFilteren() {
            // These start empty. If no municipality is active, or neither Bebouwd nor Onbebouwd is
            // set, they stay empty and every table is bound to an empty collection.
            ObservableCollection<HistogramGebeurtenis> VakGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>();
            ObservableCollection<HistogramGemeenteGebeurtenis> GemeenteGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>();
            ObservableCollection<HistogramGemeenteGebeurtenis> OverzichtGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>();
            // Only active municipalities contribute. Each pass appends to VakGebeurtenissen,
            // GemeenteGebeurtenissen and OverzichtGebeurtenissen, so results stay grouped by
            // municipality in the order of ViewModel.Gemeenten, and each group is sorted on its own.
            foreach (Gemeente Gemeente in ViewModel.Gemeenten.Where((Gemeente Parameter) => {
                return Parameter.Actief;
            })) {
                // With both flags set, cells are not filtered on Vak.Bebouwd and the combined N
                // and NG columns are used. With only Bebouwd, cells must have Vak.Bebouwd and the
                // B and BG columns are used. With only Onbebouwd, cells must not have it and the O
                // and OG columns are used.
                if (ViewModel.RadarInstellingen.Bebouwd && ViewModel.RadarInstellingen.Onbebouwd) {
                    // A cell row covers Datum to Datum plus Minuten and is kept when that span
                    // overlaps FilterBegin up to one day past FilterEind, and Neerslag is strictly
                    // above NeerslagFilter. Example with Minuten 5 and FilterBegin 10:00: Datum
                    // 09:57 gives 10:02, which is after 10:00, so the row stays. Datum 09:55 gives
                    // exactly 10:00 and is dropped. The ternary rejects rows at or after the upper
                    // bound before the addition is evaluated.
                    VakGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>(VakGebeurtenissen.Concat(from Parameter in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht where Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.Neerslag > ViewModel.RadarInstellingen.NeerslagFilter && ((Parameter.Datum >= ViewModel.RadarInstellingen.FilterEind.AddDays(1.0)) ? false : (Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten) > ViewModel.RadarInstellingen.FilterBegin)) select Parameter));
                    // A municipality row is kept when its DatumBegin to DatumEind span overlaps
                    // the same window and at least one of the nine N buckets is above zero. The
                    // ordering compares buckets from N90 down to N15, so the highest bucket
                    // decides first. A row with N90 1 and N80 0 ranks above one with N90 0 and N80
                    // 5.
                    GemeenteGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>(GemeenteGebeurtenissen.Concat((from Parameter in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten where Parameter.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.DatumBegin < ViewModel.RadarInstellingen.FilterEind.AddDays(1.0) && Parameter.DatumEind > ViewModel.RadarInstellingen.FilterBegin && (Parameter.N90 > 0 || Parameter.N80 > 0 || Parameter.N70 > 0 || Parameter.N60 > 0 || Parameter.N50 > 0 || Parameter.N40 > 0 || Parameter.N30 > 0 || Parameter.N20 > 0 || Parameter.N15 > 0) select Parameter).OrderByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N90;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N80;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N70;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N60;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N50;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N40;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N30;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N20;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.N15;
                    })));
                    // Overview rows come from RadarInstellingen.HistogramGebeurtenisOverzicht, not
                    // from HistogramSelectie, and use the seven NG levels. A row whose NG levels
                    // are all zero is still kept when Twitter is above zero and Kern is not blank.
                    OverzichtGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>(OverzichtGebeurtenissen.Concat((from Parameter in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht where Parameter.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.DatumBegin < ViewModel.RadarInstellingen.FilterEind.AddDays(1.0) && Parameter.DatumEind > ViewModel.RadarInstellingen.FilterBegin && (Parameter.NG7 > 0 || Parameter.NG6 > 0 || Parameter.NG5 > 0 || Parameter.NG4 > 0 || Parameter.NG3 > 0 || Parameter.NG2 > 0 || Parameter.NG1 > 0 || (Parameter.Twitter > 0 && !string.IsNullOrWhiteSpace(Parameter.Kern))) select Parameter).OrderByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        // Rows are sorted descending from NG7 down to NG1 in the same
                        // lexicographic way as the N buckets. Rows kept only for Twitter have all
                        // levels at zero, so they sort to the end of their municipality's group.
                        return Parameter.NG7;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.NG6;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.NG5;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.NG4;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.NG3;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.NG2;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.NG1;
                    })));
                }
                else if (ViewModel.RadarInstellingen.Bebouwd) {
                    // This uses the same window and threshold as the combined case, and
                    // Vak.Bebouwd must also be true. The trailing == true leaves the result
                    // unchanged.
                    VakGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>(VakGebeurtenissen.Concat(from Parameter in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht where Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.Neerslag > ViewModel.RadarInstellingen.NeerslagFilter && Parameter.Vak.Bebouwd && ((Parameter.Datum >= ViewModel.RadarInstellingen.FilterEind.AddDays(1.0)) ? false : (Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten) > ViewModel.RadarInstellingen.FilterBegin) == true) select Parameter));
                    // The same overlap test and ordering as the N case, applied to the B columns
                    // from B90 down to B15.
                    GemeenteGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>(GemeenteGebeurtenissen.Concat((from Parameter in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten where Parameter.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.DatumBegin < ViewModel.RadarInstellingen.FilterEind.AddDays(1.0) && Parameter.DatumEind > ViewModel.RadarInstellingen.FilterBegin && (Parameter.B90 > 0 || Parameter.B80 > 0 || Parameter.B70 > 0 || Parameter.B60 > 0 || Parameter.B50 > 0 || Parameter.B40 > 0 || Parameter.B30 > 0 || Parameter.B20 > 0 || Parameter.B15 > 0) select Parameter).OrderByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B90;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B80;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B70;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B60;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B50;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B40;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B30;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B20;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.B15;
                    })));
                    // The same filter as the combined overview, using the BG levels, including the
                    // Twitter-with-Kern exception.
                    OverzichtGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>(OverzichtGebeurtenissen.Concat((from Parameter in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht where Parameter.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.DatumBegin < ViewModel.RadarInstellingen.FilterEind.AddDays(1.0) && Parameter.DatumEind > ViewModel.RadarInstellingen.FilterBegin && (Parameter.BG7 > 0 || Parameter.BG6 > 0 || Parameter.BG5 > 0 || Parameter.BG4 > 0 || Parameter.BG3 > 0 || Parameter.BG2 > 0 || Parameter.BG1 > 0 || (Parameter.Twitter > 0 && !string.IsNullOrWhiteSpace(Parameter.Kern))) select Parameter).OrderByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG7;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG6;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG5;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG4;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG3;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG2;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.BG1;
                    })));
                }
                else {
                    // This branch is reached only when Bebouwd is false. If Onbebouwd is also
                    // false, the municipality is skipped; the same holds for every municipality,
                    // so nothing is collected.
                    if (!ViewModel.RadarInstellingen.Onbebouwd) {
                        continue;
                    }
                    // This uses the same window and threshold as the combined case, keeping only
                    // cells where Vak.Bebouwd is false.
                    VakGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>(VakGebeurtenissen.Concat(from Parameter in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht where Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.Neerslag > ViewModel.RadarInstellingen.NeerslagFilter && !Parameter.Vak.Bebouwd && ((Parameter.Datum >= ViewModel.RadarInstellingen.FilterEind.AddDays(1.0)) ? false : (Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten) > ViewModel.RadarInstellingen.FilterBegin) == true) select Parameter));
                    // The same overlap test and ordering, applied to the O columns from O90 down
                    // to O15.
                    GemeenteGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>(GemeenteGebeurtenissen.Concat((from Parameter in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten where Parameter.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.DatumBegin < ViewModel.RadarInstellingen.FilterEind.AddDays(1.0) && Parameter.DatumEind > ViewModel.RadarInstellingen.FilterBegin && (Parameter.O90 > 0 || Parameter.O80 > 0 || Parameter.O70 > 0 || Parameter.O60 > 0 || Parameter.O50 > 0 || Parameter.O40 > 0 || Parameter.O30 > 0 || Parameter.O20 > 0 || Parameter.O15 > 0) select Parameter).OrderByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O90;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O80;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O70;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O60;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O50;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O40;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O30;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O20;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.O15;
                    })));
                    // The same filter as the combined overview, using the OG levels, including the
                    // Twitter-with-Kern exception.
                    OverzichtGebeurtenissen = new ObservableCollection<HistogramGemeenteGebeurtenis>(OverzichtGebeurtenissen.Concat((from Parameter in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht where Parameter.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.DatumBegin < ViewModel.RadarInstellingen.FilterEind.AddDays(1.0) && Parameter.DatumEind > ViewModel.RadarInstellingen.FilterBegin && (Parameter.OG7 > 0 || Parameter.OG6 > 0 || Parameter.OG5 > 0 || Parameter.OG4 > 0 || Parameter.OG3 > 0 || Parameter.OG2 > 0 || Parameter.OG1 > 0 || (Parameter.Twitter > 0 && !string.IsNullOrWhiteSpace(Parameter.Kern))) select Parameter).OrderByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG7;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG6;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG5;
                    }).ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG4;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG3;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG2;
                    })
                        .ThenByDescending((HistogramGemeenteGebeurtenis Parameter) => {
                        return Parameter.OG1;
                    })));
                }
            }
            // Separate counters, because GemeenteGebeurtenissen and OverzichtGebeurtenissen are
            // numbered independently, each from zero.
            int GemeenteIndex = 0;
            int OverzichtIndex = 0;
            // ToList takes a snapshot of the rows without a Kern before any Index is changed. They
            // are numbered in collection order: first by municipality, then by bucket sort within
            // each group. Three such rows get 0, 1 and 2.
            foreach (HistogramGemeenteGebeurtenis GemeenteGebeurtenis in GemeenteGebeurtenissen.Where((HistogramGemeenteGebeurtenis Parameter) => {
                return string.IsNullOrWhiteSpace(Parameter.Kern);
            }).ToList()) {
                GemeenteGebeurtenis.Index = GemeenteIndex;
                // This search covers all of GemeenteGebeurtenissen, not just the current
                // municipality. If another municipality's row has the same GebeurtenisIndex, its
                // core rows are renumbered too, and the later municipality row overwrites the number.
                List<HistogramGemeenteGebeurtenis> KernGebeurtenissen = GemeenteGebeurtenissen.Where((HistogramGemeenteGebeurtenis Parameter) => {
                    // Only rows with a Kern can match, so a row without a Kern never has its own
                    // number overwritten here.
                    if (!string.IsNullOrWhiteSpace(Parameter.Kern)) {
                        return Parameter.GebeurtenisIndex.Equals(GemeenteGebeurtenis.GebeurtenisIndex);
                    }
                    return false;
                }).ToList();
                // Example: a row without a Kern has Index 1 and GebeurtenisIndex 7, so every core
                // row with GebeurtenisIndex 7 also gets Index 1. A core row whose GebeurtenisIndex
                // matches no row without a Kern keeps the Index it already had.
                foreach (HistogramGemeenteGebeurtenis KernGebeurtenis in KernGebeurtenissen) {
                    KernGebeurtenis.Index = GemeenteIndex;
                }
                // The counter goes up once per row without a Kern, so core rows never use up a
                // number.
                GemeenteIndex++;
            }
            // The same numbering applies to the overview rows with their own counter. Core rows
            // kept only for Twitter take the number of the overview row that shares their
            // GebeurtenisIndex.
            foreach (HistogramGemeenteGebeurtenis OverzichtGebeurtenis in OverzichtGebeurtenissen.Where((HistogramGemeenteGebeurtenis Parameter) => {
                return string.IsNullOrWhiteSpace(Parameter.Kern);
            }).ToList()) {
                OverzichtGebeurtenis.Index = OverzichtIndex;
                List<HistogramGemeenteGebeurtenis> OverzichtKernGebeurtenissen = OverzichtGebeurtenissen.Where((HistogramGemeenteGebeurtenis Parameter) => {
                    if (!string.IsNullOrWhiteSpace(Parameter.Kern)) {
                        return Parameter.GebeurtenisIndex.Equals(OverzichtGebeurtenis.GebeurtenisIndex);
                    }
                    return false;
                }).ToList();
                foreach (HistogramGemeenteGebeurtenis OverzichtKernGebeurtenis in OverzichtKernGebeurtenissen) {
                    OverzichtKernGebeurtenis.Index = OverzichtIndex;
                }
                OverzichtIndex++;
            }
            // Only the cell table is limited to the visible map. A cell stays when more than 90%
            // of it, as computed by VakOverlapBerekenen, lies within the view. NW, SW, SE and NE
            // hold longitude first, so index 1 is passed as latitude. GemeenteGebeurtenissen and
            // OverzichtGebeurtenissen are not clipped this way.
            HistogramTabel.ItemsSource = new ObservableCollection<HistogramGebeurtenis>(VakGebeurtenissen.Where((HistogramGebeurtenis Parameter) => {
                // The four corners form the rectangle passed to VakOverlapBerekenen. Cells scoring
                // 0.9 or less are left out of a new collection, so VakGebeurtenissen itself is not
                // changed.
                return VakOverlapBerekenen(new LocationRect(new Location[4] {
                    new Location(Parameter.Vak.NW[1], Parameter.Vak.NW[0]),
                    new Location(Parameter.Vak.SW[1], Parameter.Vak.SW[0]),
                    new Location(Parameter.Vak.SE[1], Parameter.Vak.SE[0]),
                    new Location(Parameter.Vak.NE[1], Parameter.Vak.NE[0])
                })) > 0.9;
            }));
            // Bound directly, with no map clipping and no copy.
            HistogramGemeentenTabel.ItemsSource = GemeenteGebeurtenissen;
            HistogramGemeentenOverzichtTabel.ItemsSource = OverzichtGebeurtenissen;
            // The same collection instance feeds both tables, so they show the same rows with the
            // same Index values.
            HistogramGemeentenFactorenTabel.ItemsSource = OverzichtGebeurtenissen;
            // Called last, once all four tables have their new ItemsSource.
            HistogramGemeentenTabelSorteren();
            HistogramGemeentenOverzichtTabelSorteren();
        }
    }
}
