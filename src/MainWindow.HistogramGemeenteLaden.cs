/*
 * Loads radar readings for one municipality from one file per configured duration histogram, and
 * turns every reading on a matching, non-ground-echo cell into a HistogramGebeurtenis with a
 * computed return period. A first pass walks the time-ordered readings of each histogram, groups
 * them into municipal events and per-kern sub-events in Histogram.HistogramGemeenten, and counts
 * readings per threshold and rainfall bin. A second pass, over the histograms marked Overzicht
 * from longest duration down, merges those events into the shared
 * ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht by time overlap, creating entries
 * where none overlap. The second pass reads the HistogramOverzicht lists the first pass filled, so
 * the order of the passes matters; FactorenBerekenen runs last, before the municipality is marked
 * loaded.
 */
using Microsoft.Win32;
using Microsoft.Maps.MapControl.WPF;
using MahApps.Metro.Controls;
using RestSharp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Location = Microsoft.Maps.MapControl.WPF.Location;
using System.Security.Cryptography;
using System.Management;
using System.Net.Http;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using static System.Net.WebRequestMethods;
using NGif;
using System.Xml.Serialization;
using System.Net.Mail;
using Path = System.IO.Path;
using System.Globalization;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region Histogram
        /// <summary>
        /// Gemeente supplies the file name (CBS), the grid cells to match (RadarVakken) and the
        /// name (Omschrijving) that every event filter below compares against; VoortgangsDialoog
        /// must already be open, since progress and messages go through it.
        /// </summary>
        private void HistogramGemeenteLaden(Gemeente Gemeente)
        {
            // Numbers municipal events within one histogram; it is combined with the histogram's
            // position into GebeurtenisIndex strings such as "2_0", "2_1".
            var GebeurtenisIndex = 0;

            foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
            {
                // The histogram's position in Histogrammen, used as the prefix of every
                // GebeurtenisIndex made for it.
                var HistogramIndex = ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram);

                VoortgangsDialoog.SetMessage("Bezig met het laden van de radartellingen." + Environment.NewLine + Environment.NewLine +
                    "Huidige gemeente: " + Gemeente.Omschrijving + Environment.NewLine +
                    "Huidige bestand: " + Histogram.Code + ".dat");

                // The file lives at <Dataset.Pad>\tellingen\<Histogram.Code>\<Gemeente.CBS>.dat,
                // one folder per histogram and one file per municipality.
                var Pad = System.IO.Path.Combine(System.IO.Path.Combine(ViewModel.Instellingen.Dataset.Pad, "tellingen"), Histogram.Code, Gemeente.CBS + ".dat");

                // Without a file this histogram adds nothing for this municipality, but its
                // existing HistogramOverzicht and HistogramGemeenten remain and still take part in
                // the second pass.
                if (System.IO.File.Exists(Pad))
                {
                    var NummerGeladen = 0;
                    // The file is read once in full just to count lines, so progress can be shown
                    // as a fraction while the StreamReader below reads it a second time.
                    var AantalLijnen = System.IO.File.ReadAllLines(Pad).Length;
                    var GebeurtenisOverzicht = new ObservableCollection<HistogramGebeurtenis>();

                    using (System.IO.StreamReader StreamReaderBestand = new System.IO.StreamReader(Pad))
                    {
                        while (!(StreamReaderBestand.EndOfStream))
                        {
                            double Neerslag;
                            double X, Y;
                            DateTime Datum;

                            // Progress is set before the line is read, so with 200 lines it runs
                            // 0, 0.005, and so on up to 0.995 within this loop.
                            VoortgangsDialoog.SetProgress((double)NummerGeladen / AantalLijnen);

                            // Each line holds at least four semicolon-separated fields: start
                            // time, X, Y and rainfall; a line with fewer fields throws when
                            // Split[3] is read.
                            string[] Split = StreamReaderBestand.ReadLine().Split(';');

                            // With the invariant culture a comma is a group separator under
                            // NumberStyles.Any, so a decimal comma is first turned into a point; a
                            // value that still fails to parse leaves Neerslag at 0.
                            Double.TryParse(Split[3].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out Neerslag);

                            Datum = new DateTime();
                            // The start time must be exactly twelve digits, year to minute; on
                            // failure TryParseExact sets Datum to DateTime.MinValue, overwriting
                            // the value assigned just before.
                            DateTime.TryParseExact(Split[0], "yyyyMMddHHmm", null, DateTimeStyles.None, out Datum);

                            // X and Y are parsed without the comma swap, and a failed parse gives
                            // 0, which then has to match a cell's coordinate exactly.
                            Double.TryParse(Split[1], NumberStyles.Any, CultureInfo.InvariantCulture, out X);
                            Double.TryParse(Split[2], NumberStyles.Any, CultureInfo.InvariantCulture, out Y);

                            // A reading belongs to a cell only when both coordinates are exactly
                            // equal as doubles and the cell is not flagged GrondEcho; the first
                            // such cell wins and a reading with no cell is dropped.
                            var Vak = Gemeente.RadarVakken.Where(Parameter =>
                            {
                                if (Parameter.X.Equals(X))
                                    if (Parameter.Y.Equals(Y))
                                        return !Parameter.GrondEcho;

                                return false;
                            }).FirstOrDefault();

                            if (Vak != null)
                            {
                                // A ground-echo record rejects the reading when both sit on the
                                // same X and Y and the record falls inside the span from the
                                // reading's start minus the window length up to one day after the
                                // reading's start. With a 60-minute window starting at 09:30, a
                                // record at 10:00 rejects it, since 10:00 is before 10:30 and
                                // 09:30 is before 10:00 the next day.
                                var GrondEcho = ViewModel.Instellingen.Dataset.GrondEchos.Where(Parameter =>
                                {
                                    if (Parameter.Datum < Datum.AddMinutes(Histogram.Minuten))
                                        if (Datum < Parameter.Datum.AddDays(1))
                                            if (Parameter.X.Equals(X))
                                                return Parameter.Y.Equals(Y);

                                    return false;
                                }).FirstOrDefault();

                                if (GrondEcho == null)
                                {
                                    // The return period is computed from the rainfall over this
                                    // histogram's window length in minutes.
                                    var Gebeurtenis = new HistogramGebeurtenis()
                                    {
                                        Vak = Vak,
                                        Datum = Datum,
                                        Neerslag = Neerslag,
                                        Herhalingstijd = Formules.HerhalingstijdBerekenen(Neerslag, Histogram.Minuten),
                                    };

                                    // HistogramGebeurtenis does not override Equals, so this only
                                    // catches the same instance; new objects never match.
                                    if (!GebeurtenisOverzicht.Contains(Gebeurtenis))
                                    {
                                        GebeurtenisOverzicht.Add(Gebeurtenis);
                                    }
                                }
                            }

                            NummerGeladen += 1;
                        }
                    }

                    // The readings are put in time order because the grouping below relies on it;
                    // Union compares by reference, so entries already in HistogramOverzicht, for
                    // instance from other municipalities, are kept first and the new ones are
                    // appended in time order after them.
                    GebeurtenisOverzicht = new ObservableCollection<HistogramGebeurtenis>(GebeurtenisOverzicht.OrderBy(Parameter => Parameter.Datum));
                    Histogram.HistogramOverzicht = new ObservableCollection<HistogramGebeurtenis>(Histogram.HistogramOverzicht.Union(GebeurtenisOverzicht));

                    // Numbering restarts for every histogram and on every call, so one
                    // GebeurtenisIndex can occur for several municipalities; the kern lookup below
                    // therefore also matches on GemeenteCBS.
                    GebeurtenisIndex = 0;
                    if (Histogram.HistogramOverzicht.Count > 0)
                    {
                        HistogramGemeenteGebeurtenis GemeenteGebeurtenis = null;
                        // Only readings of this municipality are grouped, taken from the merged
                        // list in the order built above.
                        foreach (HistogramGebeurtenis Gebeurtenis in Histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving)))
                        {
                            //Controleer of er een bestaande gebeurtenis is en of de radarvak bij dezelfde gebeurtenis hoort
                            //De volgorde is gesorteerd op tijd
                            if (GemeenteGebeurtenis != null)
                            {
                                //Als de gebeurtenis na het einde van de vorige gebeurtenis begint of in een andere gemeente ligt, hoort het tot een andere gebeurtenis
                                var Verschil = Gebeurtenis.Datum - GemeenteGebeurtenis.DatumEind;
                                // A reading joins the current event when it starts no later than
                                // the event's DatumEind. With 60 minutes: an event from 10:00 has
                                // DatumEind 11:00; a reading at 10:45 joins and moves DatumEind to
                                // 11:45, a reading at 11:45 still joins (difference 0), and one at
                                // 12:00 starts a new event.
                                if (Verschil.TotalMinutes > 0 || Gebeurtenis.Vak.Gemeente != GemeenteGebeurtenis.Gemeente) //Gebeurtenis bestaat alleen uit Minuutvakken dus geen seconden en minuten kijken
                                {
                                    GemeenteGebeurtenis = null;
                                }
                            }

                            //Aanmaken van nieuwe gebeurtenis
                            if (GemeenteGebeurtenis == null)
                            {
                                // Municipal events leave Kern and KernCBS empty, and the code
                                // below tells them apart from kern entries by that empty Kern;
                                // DatumEind starts at the reading's start plus the window and
                                // grows as readings join.
                                GemeenteGebeurtenis = new HistogramGemeenteGebeurtenis()
                                {
                                    Actief = true,
                                    GebeurtenisIndex = HistogramIndex + "_" + GebeurtenisIndex,

                                    Omschrijving = Gebeurtenis.Datum.ToString("yyyyMMdd HH:mm"),

                                    GemeenteCBS = Gebeurtenis.Vak.GemeenteCBS,
                                    Gemeente = Gebeurtenis.Vak.Gemeente,

                                    KernCBS = string.Empty,
                                    Kern = string.Empty,

                                    DatumBegin = Gebeurtenis.Datum,
                                    DatumEind = Gebeurtenis.Datum.AddMinutes(Histogram.Minuten),
                                };

                                GemeenteGebeurtenis.HerhalingstijdKort = 0;
                                GemeenteGebeurtenis.HerhalingstijdMidden = 0;
                                GemeenteGebeurtenis.HerhalingstijdLang = 0;

                                // Dispatcher.Invoke runs synchronously on the window's thread, so
                                // the event is in HistogramGemeenten before the kern lookup below
                                // searches that collection.
                                Dispatcher.Invoke(new Action(() => { Histogram.HistogramGemeenten.Add(GemeenteGebeurtenis); }));
                                // After this increment the current municipal event's number is
                                // GebeurtenisIndex - 1, which is why the kern lookups use the
                                // value minus one.
                                GebeurtenisIndex++;
                            }

                            //Controle af maken
                            if (GemeenteGebeurtenis != null)
                            {
                                // One reading updates the municipal event and, when its cell has a
                                // kern, that kern's entry as well, with the same counters.
                                var HistogramGemeenteGebeurtenisLijst = new List<HistogramGemeenteGebeurtenis>() { GemeenteGebeurtenis };

                                HistogramGemeenteGebeurtenis KernGebeurtenis = null;

                                //Aanmaken van nieuwe gebeurtenis kern
                                if (!string.IsNullOrWhiteSpace(Gebeurtenis.Vak.Kern))
                                {
                                    // At most one kern entry exists per kern, GemeenteCBS and
                                    // municipal event, because the lookup matches all three; a
                                    // kern entry's dates start at the first reading of that kern,
                                    // which can be later than the municipal event's start.
                                    KernGebeurtenis = Histogram.HistogramGemeenten.Where(Parameter => Parameter.GemeenteCBS.Equals(Gebeurtenis.Vak.GemeenteCBS) && Parameter.Kern.Equals(Gebeurtenis.Vak.Kern) && Parameter.GebeurtenisIndex.Equals(HistogramIndex + "_" + (GebeurtenisIndex - 1).ToString())).FirstOrDefault();
                                    if (KernGebeurtenis == null)
                                    {
                                        // Unlike the municipal entry, a kern entry starts with
                                        // Actief and Uitvouwen false and uses the kern name as its
                                        // description.
                                        KernGebeurtenis = new HistogramGemeenteGebeurtenis()
                                        {
                                            Actief = false,
                                            Uitvouwen = false,

                                            GebeurtenisIndex = HistogramIndex + "_" + (GebeurtenisIndex - 1).ToString(),

                                            Omschrijving = Gebeurtenis.Vak.Kern,

                                            GemeenteCBS = Gebeurtenis.Vak.GemeenteCBS,
                                            Gemeente = Gebeurtenis.Vak.Gemeente,

                                            KernCBS = Gebeurtenis.Vak.KernCBS,
                                            Kern = Gebeurtenis.Vak.Kern,

                                            DatumBegin = Gebeurtenis.Datum,
                                            DatumEind = Gebeurtenis.Datum.AddMinutes(Histogram.Minuten),
                                        };

                                        KernGebeurtenis.HerhalingstijdKort = 0;
                                        KernGebeurtenis.HerhalingstijdMidden = 0;
                                        KernGebeurtenis.HerhalingstijdLang = 0;

                                        Dispatcher.Invoke(new Action(() => { Histogram.HistogramGemeenten.Add(KernGebeurtenis); }));
                                    }

                                    HistogramGemeenteGebeurtenisLijst.Add(KernGebeurtenis);
                                }

                                foreach (HistogramGemeenteGebeurtenis HistogramGemeenteGebeurtenis in HistogramGemeenteGebeurtenisLijst)
                                {
                                    // Tabel becomes true once any reading of the event exceeds
                                    // this histogram's Drempel and is not set back to false in
                                    // this method.
                                    if (Gebeurtenis.Neerslag > Histogram.Drempel)
                                        HistogramGemeenteGebeurtenis.Tabel = true;

                                    if (Gebeurtenis.Vak.Bebouwd)
                                    {
                                        if (Gebeurtenis.Neerslag > Histogram.Drempel)
                                        {
                                            // Only built-up cells above this histogram's threshold
                                            // add to the T sums; the slot follows the histogram's
                                            // position, 0 to T1 up to 6 to T7, and positions past
                                            // 6 add nothing. T sums log10 of the return period, so
                                            // a return period of 0.5 adds about -0.3, and TV
                                            // counts the terms that went into T.
                                            switch (ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram))
                                            {
                                                case 0:
                                                    HistogramGemeenteGebeurtenis.T1 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV1++;
                                                    break;
                                                case 1:
                                                    HistogramGemeenteGebeurtenis.T2 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV2++;
                                                    break;
                                                case 2:
                                                    HistogramGemeenteGebeurtenis.T3 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV3++;
                                                    break;
                                                case 3:
                                                    HistogramGemeenteGebeurtenis.T4 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV4++;
                                                    break;
                                                case 4:
                                                    HistogramGemeenteGebeurtenis.T5 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV5++;
                                                    break;
                                                case 5:
                                                    HistogramGemeenteGebeurtenis.T6 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV6++;
                                                    break;
                                                case 6:
                                                    HistogramGemeenteGebeurtenis.T7 += Math.Log10(Gebeurtenis.Herhalingstijd);
                                                    HistogramGemeenteGebeurtenis.TV7++;
                                                    break;
                                            }
                                        }
                                    }

                                    // The same reading is tested against the Drempel of every
                                    // histogram and counted in the slot of that histogram's
                                    // position. With thresholds 10, 20 and 30 at positions 0 to 2,
                                    // a reading of 25 adds one to NG1 and NG2 but not NG3. The
                                    // counters are nullable and set to 0 just before their first
                                    // increment, so null means no reading passed that threshold.
                                    foreach (Histogram Parameter in ViewModel.RadarInstellingen.Histogrammen)
                                    {
                                        if (Gebeurtenis.Neerslag > Parameter.Drempel)
                                        {
                                            switch (ViewModel.RadarInstellingen.Histogrammen.IndexOf(Parameter))
                                            {
                                                case 0:
                                                    if (HistogramGemeenteGebeurtenis.NG1 == null)
                                                        HistogramGemeenteGebeurtenis.NG1 = 0;
                                                    HistogramGemeenteGebeurtenis.NG1 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG1 == null)
                                                            HistogramGemeenteGebeurtenis.BG1 = 0;
                                                        HistogramGemeenteGebeurtenis.BG1 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG1 == null)
                                                            HistogramGemeenteGebeurtenis.OG1 = 0;
                                                        HistogramGemeenteGebeurtenis.OG1 += 1;
                                                    }
                                                    break;
                                                case 1:
                                                    if (HistogramGemeenteGebeurtenis.NG2 == null)
                                                        HistogramGemeenteGebeurtenis.NG2 = 0;
                                                    HistogramGemeenteGebeurtenis.NG2 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG2 == null)
                                                            HistogramGemeenteGebeurtenis.BG2 = 0;
                                                        HistogramGemeenteGebeurtenis.BG2 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG2 == null)
                                                            HistogramGemeenteGebeurtenis.OG2 = 0;
                                                        HistogramGemeenteGebeurtenis.OG2 += 1;
                                                    }
                                                    break;
                                                case 2:
                                                    if (HistogramGemeenteGebeurtenis.NG3 == null)
                                                        HistogramGemeenteGebeurtenis.NG3 = 0;
                                                    HistogramGemeenteGebeurtenis.NG3 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG3 == null)
                                                            HistogramGemeenteGebeurtenis.BG3 = 0;
                                                        HistogramGemeenteGebeurtenis.BG3 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG3 == null)
                                                            HistogramGemeenteGebeurtenis.OG3 = 0;
                                                        HistogramGemeenteGebeurtenis.OG3 += 1;
                                                    }
                                                    break;
                                                case 3:
                                                    if (HistogramGemeenteGebeurtenis.NG4 == null)
                                                        HistogramGemeenteGebeurtenis.NG4 = 0;
                                                    HistogramGemeenteGebeurtenis.NG4 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG4 == null)
                                                            HistogramGemeenteGebeurtenis.BG4 = 0;
                                                        HistogramGemeenteGebeurtenis.BG4 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG4 == null)
                                                            HistogramGemeenteGebeurtenis.OG4 = 0;
                                                        HistogramGemeenteGebeurtenis.OG4 += 1;
                                                    }
                                                    break;
                                                case 4:
                                                    if (HistogramGemeenteGebeurtenis.NG5 == null)
                                                        HistogramGemeenteGebeurtenis.NG5 = 0;
                                                    HistogramGemeenteGebeurtenis.NG5 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG5 == null)
                                                            HistogramGemeenteGebeurtenis.BG5 = 0;
                                                        HistogramGemeenteGebeurtenis.BG5 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG5 == null)
                                                            HistogramGemeenteGebeurtenis.OG5 = 0;
                                                        HistogramGemeenteGebeurtenis.OG5 += 1;
                                                    }
                                                    break;
                                                case 5:
                                                    if (HistogramGemeenteGebeurtenis.NG6 == null)
                                                        HistogramGemeenteGebeurtenis.NG6 = 0;
                                                    HistogramGemeenteGebeurtenis.NG6 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG6 == null)
                                                            HistogramGemeenteGebeurtenis.BG6 = 0;
                                                        HistogramGemeenteGebeurtenis.BG6 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG6 == null)
                                                            HistogramGemeenteGebeurtenis.OG6 = 0;
                                                        HistogramGemeenteGebeurtenis.OG6 += 1;
                                                    }
                                                    break;
                                                case 6:
                                                    if (HistogramGemeenteGebeurtenis.NG7 == null)
                                                        HistogramGemeenteGebeurtenis.NG7 = 0;
                                                    HistogramGemeenteGebeurtenis.NG7 += 1;

                                                    if (Gebeurtenis.Vak.Bebouwd)
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.BG7 == null)
                                                            HistogramGemeenteGebeurtenis.BG7 = 0;
                                                        HistogramGemeenteGebeurtenis.BG7 += 1;
                                                    }
                                                    else
                                                    {
                                                        if (HistogramGemeenteGebeurtenis.OG7 == null)
                                                            HistogramGemeenteGebeurtenis.OG7 = 0;
                                                        HistogramGemeenteGebeurtenis.OG7 += 1;
                                                    }
                                                    break;
                                            }
                                        }
                                    }

                                    // The fixed bins are cumulative and strict: a reading of 35
                                    // counts in N30, N20, N15, N10 and N5, while exactly 30 does
                                    // not count in N30.
                                    if (Gebeurtenis.Neerslag > 120)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N120 == null)
                                            HistogramGemeenteGebeurtenis.N120 = 0;
                                        HistogramGemeenteGebeurtenis.N120 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 100)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N100 == null)
                                            HistogramGemeenteGebeurtenis.N100 = 0;
                                        HistogramGemeenteGebeurtenis.N100 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 90)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N90 == null)
                                            HistogramGemeenteGebeurtenis.N90 = 0;
                                        HistogramGemeenteGebeurtenis.N90 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 80)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N80 == null)
                                            HistogramGemeenteGebeurtenis.N80 = 0;
                                        HistogramGemeenteGebeurtenis.N80 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 70)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N70 == null)
                                            HistogramGemeenteGebeurtenis.N70 = 0;
                                        HistogramGemeenteGebeurtenis.N70 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 60)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N60 == null)
                                            HistogramGemeenteGebeurtenis.N60 = 0;
                                        HistogramGemeenteGebeurtenis.N60 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 50)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N50 == null)
                                            HistogramGemeenteGebeurtenis.N50 = 0;
                                        HistogramGemeenteGebeurtenis.N50 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 40)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N40 == null)
                                            HistogramGemeenteGebeurtenis.N40 = 0;
                                        HistogramGemeenteGebeurtenis.N40 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 30)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N30 == null)
                                            HistogramGemeenteGebeurtenis.N30 = 0;
                                        HistogramGemeenteGebeurtenis.N30 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 20)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N20 == null)
                                            HistogramGemeenteGebeurtenis.N20 = 0;
                                        HistogramGemeenteGebeurtenis.N20 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 15)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N15 == null)
                                            HistogramGemeenteGebeurtenis.N15 = 0;
                                        HistogramGemeenteGebeurtenis.N15 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 10)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N10 == null)
                                            HistogramGemeenteGebeurtenis.N10 = 0;
                                        HistogramGemeenteGebeurtenis.N10 += 1;
                                    }

                                    if (Gebeurtenis.Neerslag > 5)
                                    {
                                        if (HistogramGemeenteGebeurtenis.N5 == null)
                                            HistogramGemeenteGebeurtenis.N5 = 0;
                                        HistogramGemeenteGebeurtenis.N5 += 1;
                                    }

                                    // Bebouwd and Onbebouwd count every reading of the event
                                    // whatever its amount; the B and O bins repeat the N bins for
                                    // built-up and other cells.
                                    if (Gebeurtenis.Vak.Bebouwd)
                                    {
                                        HistogramGemeenteGebeurtenis.Bebouwd += 1;

                                        if (Gebeurtenis.Neerslag > 120) { if (HistogramGemeenteGebeurtenis.B120 == null) HistogramGemeenteGebeurtenis.B120 = 0; HistogramGemeenteGebeurtenis.B120 += 1; }
                                        if (Gebeurtenis.Neerslag > 100) { if (HistogramGemeenteGebeurtenis.B100 == null) HistogramGemeenteGebeurtenis.B100 = 0; HistogramGemeenteGebeurtenis.B100 += 1; }
                                        if (Gebeurtenis.Neerslag > 90) { if (HistogramGemeenteGebeurtenis.B90 == null) HistogramGemeenteGebeurtenis.B90 = 0; HistogramGemeenteGebeurtenis.B90 += 1; }
                                        if (Gebeurtenis.Neerslag > 80) { if (HistogramGemeenteGebeurtenis.B80 == null) HistogramGemeenteGebeurtenis.B80 = 0; HistogramGemeenteGebeurtenis.B80 += 1; }
                                        if (Gebeurtenis.Neerslag > 70) { if (HistogramGemeenteGebeurtenis.B70 == null) HistogramGemeenteGebeurtenis.B70 = 0; HistogramGemeenteGebeurtenis.B70 += 1; }
                                        if (Gebeurtenis.Neerslag > 60) { if (HistogramGemeenteGebeurtenis.B60 == null) HistogramGemeenteGebeurtenis.B60 = 0; HistogramGemeenteGebeurtenis.B60 += 1; }
                                        if (Gebeurtenis.Neerslag > 50) { if (HistogramGemeenteGebeurtenis.B50 == null) HistogramGemeenteGebeurtenis.B50 = 0; HistogramGemeenteGebeurtenis.B50 += 1; }
                                        if (Gebeurtenis.Neerslag > 40) { if (HistogramGemeenteGebeurtenis.B40 == null) HistogramGemeenteGebeurtenis.B40 = 0; HistogramGemeenteGebeurtenis.B40 += 1; }
                                        if (Gebeurtenis.Neerslag > 30) { if (HistogramGemeenteGebeurtenis.B30 == null) HistogramGemeenteGebeurtenis.B30 = 0; HistogramGemeenteGebeurtenis.B30 += 1; }
                                        if (Gebeurtenis.Neerslag > 20) { if (HistogramGemeenteGebeurtenis.B20 == null) HistogramGemeenteGebeurtenis.B20 = 0; HistogramGemeenteGebeurtenis.B20 += 1; }
                                        if (Gebeurtenis.Neerslag > 15) { if (HistogramGemeenteGebeurtenis.B15 == null) HistogramGemeenteGebeurtenis.B15 = 0; HistogramGemeenteGebeurtenis.B15 += 1; }
                                        if (Gebeurtenis.Neerslag > 10) { if (HistogramGemeenteGebeurtenis.B10 == null) HistogramGemeenteGebeurtenis.B10 = 0; HistogramGemeenteGebeurtenis.B10 += 1; }
                                        if (Gebeurtenis.Neerslag > 5) { if (HistogramGemeenteGebeurtenis.B5 == null) HistogramGemeenteGebeurtenis.B5 = 0; HistogramGemeenteGebeurtenis.B5 += 1; }
                                    }
                                    else
                                    {
                                        HistogramGemeenteGebeurtenis.Onbebouwd += 1;

                                        if (Gebeurtenis.Neerslag > 120) { if (HistogramGemeenteGebeurtenis.O120 == null) HistogramGemeenteGebeurtenis.O120 = 0; HistogramGemeenteGebeurtenis.O120 += 1; }
                                        if (Gebeurtenis.Neerslag > 100) { if (HistogramGemeenteGebeurtenis.O100 == null) HistogramGemeenteGebeurtenis.O100 = 0; HistogramGemeenteGebeurtenis.O100 += 1; }
                                        if (Gebeurtenis.Neerslag > 90) { if (HistogramGemeenteGebeurtenis.O90 == null) HistogramGemeenteGebeurtenis.O90 = 0; HistogramGemeenteGebeurtenis.O90 += 1; }
                                        if (Gebeurtenis.Neerslag > 80) { if (HistogramGemeenteGebeurtenis.O80 == null) HistogramGemeenteGebeurtenis.O80 = 0; HistogramGemeenteGebeurtenis.O80 += 1; }
                                        if (Gebeurtenis.Neerslag > 70) { if (HistogramGemeenteGebeurtenis.O70 == null) HistogramGemeenteGebeurtenis.O70 = 0; HistogramGemeenteGebeurtenis.O70 += 1; }
                                        if (Gebeurtenis.Neerslag > 60) { if (HistogramGemeenteGebeurtenis.O60 == null) HistogramGemeenteGebeurtenis.O60 = 0; HistogramGemeenteGebeurtenis.O60 += 1; }
                                        if (Gebeurtenis.Neerslag > 50) { if (HistogramGemeenteGebeurtenis.O50 == null) HistogramGemeenteGebeurtenis.O50 = 0; HistogramGemeenteGebeurtenis.O50 += 1; }
                                        if (Gebeurtenis.Neerslag > 40) { if (HistogramGemeenteGebeurtenis.O40 == null) HistogramGemeenteGebeurtenis.O40 = 0; HistogramGemeenteGebeurtenis.O40 += 1; }
                                        if (Gebeurtenis.Neerslag > 30) { if (HistogramGemeenteGebeurtenis.O30 == null) HistogramGemeenteGebeurtenis.O30 = 0; HistogramGemeenteGebeurtenis.O30 += 1; }
                                        if (Gebeurtenis.Neerslag > 20) { if (HistogramGemeenteGebeurtenis.O20 == null) HistogramGemeenteGebeurtenis.O20 = 0; HistogramGemeenteGebeurtenis.O20 += 1; }
                                        if (Gebeurtenis.Neerslag > 15) { if (HistogramGemeenteGebeurtenis.O15 == null) HistogramGemeenteGebeurtenis.O15 = 0; HistogramGemeenteGebeurtenis.O15 += 1; }
                                        if (Gebeurtenis.Neerslag > 10) { if (HistogramGemeenteGebeurtenis.O10 == null) HistogramGemeenteGebeurtenis.O10 = 0; HistogramGemeenteGebeurtenis.O10 += 1; }
                                        if (Gebeurtenis.Neerslag > 5) { if (HistogramGemeenteGebeurtenis.O5 == null) HistogramGemeenteGebeurtenis.O5 = 0; HistogramGemeenteGebeurtenis.O5 += 1; }
                                    }

                                    // DatumEind moves to this reading's start plus the window;
                                    // since readings arrive in time order it only grows. Duur
                                    // keeps whole hours, so 90 minutes gives 1.
                                    HistogramGemeenteGebeurtenis.DatumEind = Gebeurtenis.Datum.AddMinutes(Histogram.Minuten);
                                    HistogramGemeenteGebeurtenis.Duur = (int)(HistogramGemeenteGebeurtenis.DatumEind - HistogramGemeenteGebeurtenis.DatumBegin).TotalHours; //In uren

                                    // Only municipal events get a DuurString: 150 minutes gives
                                    // 2.5 hours, Uren 2 and Minuten 30, so "02:30".
                                    if (string.IsNullOrWhiteSpace(HistogramGemeenteGebeurtenis.Kern))
                                    {
                                        var TimeSpan = HistogramGemeenteGebeurtenis.DatumEind - HistogramGemeenteGebeurtenis.DatumBegin;
                                        var Duur = TimeSpan.TotalHours; //In uren
                                        var Uren = ((int)Math.Floor(Duur));
                                        var Minuten = ((int)Math.Round((Duur - Uren) * 60));

                                        HistogramGemeenteGebeurtenis.DuurString = Uren.ToString("D2") + ":" + Minuten.ToString("D2");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Overzicht voorbereiden
            GebeurtenisIndex = 0;

            // Only histograms marked Overzicht are merged, longest window first, so longer events
            // create the overview entries and shorter ones then merge into them by overlap. Each
            // histogram's HistogramOverzicht is also cut down to readings at or above its Filter,
            // and that cut list is stored back, so the rain-start search below and later calls see
            // only those readings.
            foreach (var Histogram in ViewModel.RadarInstellingen.Histogrammen.Where(Parameter => Parameter.Overzicht).OrderByDescending(Parameter => Parameter.Minuten))
            {
                //Filteren op minimale neerslag
                Histogram.HistogramOverzicht = new ObservableCollection<HistogramGebeurtenis>(Histogram.HistogramOverzicht.Where(Parameter => Parameter.Neerslag >= Histogram.Filter));

                // Sorting by start and then by Kern puts a municipal event, whose Kern is empty,
                // ahead of kern entries with the same start, so the municipal overview entry
                // exists before its kern entries look for it.
                foreach (HistogramGemeenteGebeurtenis Gebeurtenis in Histogram.HistogramGemeenten.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving)).OrderBy(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern))
                {
                    // An overview entry matches when municipality and Kern are equal and the two
                    // spans overlap, ends included, so an entry ending at 12:00 matches an event
                    // starting at 12:00.
                    var OverzichtGebeurtenis = ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving) &&
                    Parameter.Kern.Equals(Gebeurtenis.Kern) && Parameter.DatumBegin <= Gebeurtenis.DatumEind && Parameter.DatumEind >= Gebeurtenis.DatumBegin).FirstOrDefault();

                    // A kern entry with no direct overlap falls back to the municipal overview
                    // entry that overlaps it and then takes the kern entry carrying the same
                    // GebeurtenisIndex, which the relabelling further down keeps in step.
                    if (!string.IsNullOrWhiteSpace(Gebeurtenis.Kern) && OverzichtGebeurtenis == null)
                    {
                        var OverzichtGemeenteGebeurtenis = ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving) &&
                        string.IsNullOrWhiteSpace(Parameter.Kern) && Parameter.DatumBegin <= Gebeurtenis.DatumEind && Parameter.DatumEind >= Gebeurtenis.DatumBegin).FirstOrDefault();

                        if (OverzichtGemeenteGebeurtenis != null)
                        {
                            OverzichtGebeurtenis = ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving) &&
                            Parameter.Kern.Equals(Gebeurtenis.Kern) && Parameter.GebeurtenisIndex.Equals(OverzichtGemeenteGebeurtenis.GebeurtenisIndex)).FirstOrDefault();
                        }
                    }

                    var Veranderd = false;
                    if (OverzichtGebeurtenis != null)
                    {
                        // The event's counts for its own window go into the slot chosen by
                        // Minuten: 1440 to slot 7 down to 15 to slot 1. The first pass chose slots
                        // by position in Histrogrammen, so the two agree only when that list is
                        // ordered 15, 30, 60, 180, 360, 720 and 1440 minutes. The null guards
                        // matter because adding a null nullable int would turn the total into
                        // null.
                        if (Histogram.Minuten.Equals(1440))
                        {
                            if (Gebeurtenis.NG7 != null) { if (OverzichtGebeurtenis.NG7 == null) OverzichtGebeurtenis.NG7 = 0; OverzichtGebeurtenis.NG7 += Gebeurtenis.NG7; }
                            if (Gebeurtenis.BG7 != null) { if (OverzichtGebeurtenis.BG7 == null) OverzichtGebeurtenis.BG7 = 0; OverzichtGebeurtenis.BG7 += Gebeurtenis.BG7; }
                            if (Gebeurtenis.OG7 != null) { if (OverzichtGebeurtenis.OG7 == null) OverzichtGebeurtenis.OG7 = 0; OverzichtGebeurtenis.OG7 += Gebeurtenis.OG7; }
                        }
                        if (Histogram.Minuten.Equals(720))
                        {
                            if (Gebeurtenis.NG6 != null) { if (OverzichtGebeurtenis.NG6 == null) OverzichtGebeurtenis.NG6 = 0; OverzichtGebeurtenis.NG6 += Gebeurtenis.NG6; }
                            if (Gebeurtenis.BG6 != null) { if (OverzichtGebeurtenis.BG6 == null) OverzichtGebeurtenis.BG6 = 0; OverzichtGebeurtenis.BG6 += Gebeurtenis.BG6; }
                            if (Gebeurtenis.OG6 != null) { if (OverzichtGebeurtenis.OG6 == null) OverzichtGebeurtenis.OG6 = 0; OverzichtGebeurtenis.OG6 += Gebeurtenis.OG6; }
                        }
                        if (Histogram.Minuten.Equals(360))
                        {
                            if (Gebeurtenis.NG5 != null) { if (OverzichtGebeurtenis.NG5 == null) OverzichtGebeurtenis.NG5 = 0; OverzichtGebeurtenis.NG5 += Gebeurtenis.NG5; }
                            if (Gebeurtenis.BG5 != null) { if (OverzichtGebeurtenis.BG5 == null) OverzichtGebeurtenis.BG5 = 0; OverzichtGebeurtenis.BG5 += Gebeurtenis.BG5; }
                            if (Gebeurtenis.OG5 != null) { if (OverzichtGebeurtenis.OG5 == null) OverzichtGebeurtenis.OG5 = 0; OverzichtGebeurtenis.OG5 += Gebeurtenis.OG5; }
                        }
                        if (Histogram.Minuten.Equals(180))
                        {
                            if (Gebeurtenis.NG4 != null) { if (OverzichtGebeurtenis.NG4 == null) OverzichtGebeurtenis.NG4 = 0; OverzichtGebeurtenis.NG4 += Gebeurtenis.NG4; }
                            if (Gebeurtenis.BG4 != null) { if (OverzichtGebeurtenis.BG4 == null) OverzichtGebeurtenis.BG4 = 0; OverzichtGebeurtenis.BG4 += Gebeurtenis.BG4; }
                            if (Gebeurtenis.OG4 != null) { if (OverzichtGebeurtenis.OG4 == null) OverzichtGebeurtenis.OG4 = 0; OverzichtGebeurtenis.OG4 += Gebeurtenis.OG4; }
                        }
                        if (Histogram.Minuten.Equals(60))
                        {
                            if (Gebeurtenis.NG3 != null) { if (OverzichtGebeurtenis.NG3 == null) OverzichtGebeurtenis.NG3 = 0; OverzichtGebeurtenis.NG3 += Gebeurtenis.NG3; }
                            if (Gebeurtenis.BG3 != null) { if (OverzichtGebeurtenis.BG3 == null) OverzichtGebeurtenis.BG3 = 0; OverzichtGebeurtenis.BG3 += Gebeurtenis.BG3; }
                            if (Gebeurtenis.OG3 != null) { if (OverzichtGebeurtenis.OG3 == null) OverzichtGebeurtenis.OG3 = 0; OverzichtGebeurtenis.OG3 += Gebeurtenis.OG3; }
                        }
                        if (Histogram.Minuten.Equals(30))
                        {
                            if (Gebeurtenis.NG2 != null) { if (OverzichtGebeurtenis.NG2 == null) OverzichtGebeurtenis.NG2 = 0; OverzichtGebeurtenis.NG2 += Gebeurtenis.NG2; }
                            if (Gebeurtenis.BG2 != null) { if (OverzichtGebeurtenis.BG2 == null) OverzichtGebeurtenis.BG2 = 0; OverzichtGebeurtenis.BG2 += Gebeurtenis.BG2; }
                            if (Gebeurtenis.OG2 != null) { if (OverzichtGebeurtenis.OG2 == null) OverzichtGebeurtenis.OG2 = 0; OverzichtGebeurtenis.OG2 += Gebeurtenis.OG2; }
                        }
                        if (Histogram.Minuten.Equals(15))
                        {
                            if (Gebeurtenis.NG1 != null) { if (OverzichtGebeurtenis.NG1 == null) OverzichtGebeurtenis.NG1 = 0; OverzichtGebeurtenis.NG1 += Gebeurtenis.NG1; }
                            if (Gebeurtenis.BG1 != null) { if (OverzichtGebeurtenis.BG1 == null) OverzichtGebeurtenis.BG1 = 0; OverzichtGebeurtenis.BG1 += Gebeurtenis.BG1; }
                            if (Gebeurtenis.OG1 != null) { if (OverzichtGebeurtenis.OG1 == null) OverzichtGebeurtenis.OG1 = 0; OverzichtGebeurtenis.OG1 += Gebeurtenis.OG1; }
                        }

                        // Events that passed the threshold widen the overview span, moving its
                        // start earlier and its end later; the Begin and Eind flags record that
                        // such an event has set them, and in this method both start from Tabel and
                        // are set together.
                        if (Gebeurtenis.Tabel)
                        {
                            if ((OverzichtGebeurtenis.Begin == false || Gebeurtenis.DatumBegin < OverzichtGebeurtenis.DatumBegin) || Veranderd)
                            {
                                OverzichtGebeurtenis.Begin = true;

                                OverzichtGebeurtenis.DatumBegin = Gebeurtenis.DatumBegin;
                                // Duur is recomputed after every change to either end, in whole
                                // hours.
                                OverzichtGebeurtenis.Duur = (int)(OverzichtGebeurtenis.DatumEind - OverzichtGebeurtenis.DatumBegin).TotalHours; //In uren
                            }

                            if ((OverzichtGebeurtenis.Eind == false || Gebeurtenis.DatumEind > OverzichtGebeurtenis.DatumEind) || Veranderd)
                            {
                                OverzichtGebeurtenis.Eind = true;

                                OverzichtGebeurtenis.DatumEind = Gebeurtenis.DatumEind;
                                OverzichtGebeurtenis.Duur = (int)(OverzichtGebeurtenis.DatumEind - OverzichtGebeurtenis.DatumBegin).TotalHours; //In uren
                            }
                        }

                        // While no threshold-passing event has set the span, both steps run:
                        // DatumEind is first set to this event's start and then to its end, so an
                        // entry with no flags takes this event's DatumEind and keeps its
                        // DatumBegin.
                        if (!OverzichtGebeurtenis.Begin)
                        {
                            OverzichtGebeurtenis.DatumEind = Gebeurtenis.DatumBegin;
                            OverzichtGebeurtenis.Duur = (int)(OverzichtGebeurtenis.DatumEind - OverzichtGebeurtenis.DatumBegin).TotalHours; //In uren
                        }

                        if (!OverzichtGebeurtenis.Eind)
                        {
                            OverzichtGebeurtenis.DatumEind = Gebeurtenis.DatumEind;
                            OverzichtGebeurtenis.Duur = (int)(OverzichtGebeurtenis.DatumEind - OverzichtGebeurtenis.DatumBegin).TotalHours; //In uren
                        }

                        // When a municipal overview entry absorbs an event, every kern entry
                        // overlapping it is relabelled with that event's GebeurtenisIndex, so the
                        // kern fallback lookup above keeps finding them.
                        if (string.IsNullOrWhiteSpace(OverzichtGebeurtenis.Kern))
                        {
                            //De neerslaggebeurtenissen hebben ook die index, waardoor we makkelijk bij de stacktijd kunnen komen met een derde kaartje
                            foreach (HistogramGemeenteGebeurtenis OverzichtSubGebeurtenis in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving) &&
                            !string.IsNullOrWhiteSpace(Parameter.Kern) && Parameter.DatumBegin <= OverzichtGebeurtenis.DatumEind && Parameter.DatumEind >= OverzichtGebeurtenis.DatumBegin))
                            {
                                OverzichtSubGebeurtenis.GebeurtenisIndex = Gebeurtenis.GebeurtenisIndex;
                            }

                            OverzichtGebeurtenis.GebeurtenisIndex = Gebeurtenis.GebeurtenisIndex;
                        }
                    }
                    else
                    {
                        //Zoek de stacktijd op plekken waar bijvoorbeeld maar één minuut regent
                        DateTime? Begin = null;
                        DateTime? End = null;
                        // With no overlapping entry, the real rain span is searched in the first
                        // five histograms, which must exist: for each, the first and last reading
                        // of this municipality above its Drempel inside the event span. Begin
                        // takes the earliest first reading and End the latest last reading plus
                        // that window. For an event from 10:00 to 13:00 with 15-minute readings at
                        // 10:15 and 11:30, Begin is 10:15 and End 11:45; a 60-minute reading at
                        // 10:00 moves Begin to 10:00 but leaves End at 11:45.
                        for (var i = 0; i < 5; i++)
                        {
                            var HistogramEnum = ViewModel.RadarInstellingen.Histogrammen[i];
                            var OverzichtFirst = HistogramEnum.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gebeurtenis.Gemeente) &&
                            Parameter.Neerslag > HistogramEnum.Drempel && Parameter.Datum >= Gebeurtenis.DatumBegin && Parameter.Datum < Gebeurtenis.DatumEind).FirstOrDefault();
                            var OverzichtLast = HistogramEnum.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gebeurtenis.Gemeente) &&
                            Parameter.Neerslag > HistogramEnum.Drempel && Parameter.Datum >= Gebeurtenis.DatumBegin && Parameter.Datum < Gebeurtenis.DatumEind).LastOrDefault();

                            if (OverzichtFirst != null)
                            {
                                if (Begin == null || OverzichtFirst.Datum < (DateTime)Begin)
                                {
                                    Begin = OverzichtFirst.Datum;
                                }
                                // continue skips only the End update; Begin was already moved
                                // above when the first reading is earlier.
                                if (End != null && OverzichtLast.Datum.AddMinutes(HistogramEnum.Minuten) <= End)
                                {
                                    //Niets doen, oude waarde aanhouden
                                    continue;
                                }

                                End = OverzichtLast.Datum.AddMinutes(HistogramEnum.Minuten);
                            }
                        }

                        // Only when none of the first five histograms has a reading are the
                        // remaining ones tried, and the search stops at the first histogram that
                        // has one.
                        if (Begin == null)
                        {
                            for (var i = 5; i < ViewModel.RadarInstellingen.Histogrammen.Count; i++)
                            {
                                var HistogramEnum = ViewModel.RadarInstellingen.Histogrammen[i];
                                var OverzichtFirst = HistogramEnum.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gebeurtenis.Gemeente) &&
                                Parameter.Neerslag > HistogramEnum.Drempel && Parameter.Datum >= Gebeurtenis.DatumBegin && Parameter.Datum < Gebeurtenis.DatumEind).FirstOrDefault();
                                var OverzichtLast = HistogramEnum.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gebeurtenis.Gemeente) &&
                                Parameter.Neerslag > HistogramEnum.Drempel && Parameter.Datum >= Gebeurtenis.DatumBegin && Parameter.Datum < Gebeurtenis.DatumEind).LastOrDefault();

                                if (OverzichtFirst != null)
                                {
                                    if (Begin == null || OverzichtFirst.Datum < (DateTime)Begin)
                                    {
                                        Begin = OverzichtFirst.Datum;
                                    }
                                    if (End != null && OverzichtLast.Datum.AddMinutes(HistogramEnum.Minuten) <= End)
                                    {
                                        //Niets doen, oude waarde aanhouden
                                        break;
                                    }

                                    End = OverzichtLast.Datum.AddMinutes(HistogramEnum.Minuten);
                                    break;
                                }
                            }
                        }

                        // Without any reading above a threshold the event's own span is used, so
                        // the duration string then covers the whole event.
                        if (Begin == null)
                            Begin = Gebeurtenis.DatumBegin;
                        if (End == null)
                            End = Gebeurtenis.DatumEind;

                        // The duration string comes from the found rain span, for example 10:15 to
                        // 11:45 gives 1.5 hours and "01:30", while Duur below keeps the event span
                        // in whole hours.
                        var TimeSpan = (DateTime)End - (DateTime)Begin;
                        var Duur = TimeSpan.TotalHours; //In uren
                        var Uren = ((int)Math.Floor(Duur));
                        var Minuten = ((int)Math.Round((Duur - Uren) * 60));

                        // DatumBeginNeerslag keeps the found rain start while DatumBegin and
                        // DatumEind keep the event span, so later events overlap-match on the
                        // event span; Begin and Eind start from Tabel.
                        OverzichtGebeurtenis = new HistogramGemeenteGebeurtenis()
                        {
                            Actief = true,
                            GebeurtenisIndex = Gebeurtenis.GebeurtenisIndex,

                            Omschrijving = Begin.Value.ToString("yyyyMMdd HH:mm"),

                            DatumBeginNeerslag = Begin.Value,
                            DatumBegin = Gebeurtenis.DatumBegin,
                            DatumEind = Gebeurtenis.DatumEind,

                            Duur = (int)(Gebeurtenis.DatumEind - Gebeurtenis.DatumBegin).TotalHours, //In uren

                            DuurStringNeerslag = Uren.ToString("D2") + ":" + Minuten.ToString("D2"),
                            DuurString = Uren.ToString("D2") + ":" + Minuten.ToString("D2"),

                            GemeenteCBS = Gebeurtenis.GemeenteCBS,
                            Gemeente = Gebeurtenis.Gemeente,

                            KernCBS = Gebeurtenis.KernCBS,
                            Kern = Gebeurtenis.Kern,

                            Begin = Gebeurtenis.Tabel,
                            Eind = Gebeurtenis.Tabel,
                        };

                        // Kern entries get the kern name as description, are inactive and
                        // collapsed, and show no duration string.
                        if (!string.IsNullOrWhiteSpace(Gebeurtenis.Kern))
                        {
                            OverzichtGebeurtenis.Actief = false;
                            OverzichtGebeurtenis.Uitvouwen = false;
                            OverzichtGebeurtenis.Omschrijving = Gebeurtenis.Kern;
                            OverzichtGebeurtenis.DuurString = string.Empty;
                        }

                        ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Add(OverzichtGebeurtenis);

                        if (string.IsNullOrWhiteSpace(Gebeurtenis.Kern))
                        {
                            GebeurtenisIndex++;
                        }

                        // The new entry had no counts yet, so the event's values for its own
                        // window slot are copied instead of added.
                        if (Histogram.Minuten.Equals(1440))
                        {
                            OverzichtGebeurtenis.NG7 = Gebeurtenis.NG7; OverzichtGebeurtenis.BG7 = Gebeurtenis.BG7; OverzichtGebeurtenis.OG7 = Gebeurtenis.OG7;
                        }
                        if (Histogram.Minuten.Equals(720))
                        {
                            OverzichtGebeurtenis.NG6 = Gebeurtenis.NG6; OverzichtGebeurtenis.BG6 = Gebeurtenis.BG6; OverzichtGebeurtenis.OG6 = Gebeurtenis.OG6;
                        }
                        if (Histogram.Minuten.Equals(360))
                        {
                            OverzichtGebeurtenis.NG5 = Gebeurtenis.NG5; OverzichtGebeurtenis.BG5 = Gebeurtenis.BG5; OverzichtGebeurtenis.OG5 = Gebeurtenis.OG5;
                        }
                        if (Histogram.Minuten.Equals(180))
                        {
                            OverzichtGebeurtenis.NG4 = Gebeurtenis.NG4; OverzichtGebeurtenis.BG4 = Gebeurtenis.BG4; OverzichtGebeurtenis.OG4 = Gebeurtenis.OG4;
                        }
                        if (Histogram.Minuten.Equals(60))
                        {
                            OverzichtGebeurtenis.NG3 = Gebeurtenis.NG3; OverzichtGebeurtenis.BG3 = Gebeurtenis.BG3; OverzichtGebeurtenis.OG3 = Gebeurtenis.OG3;
                        }
                        if (Histogram.Minuten.Equals(30))
                        {
                            OverzichtGebeurtenis.NG2 = Gebeurtenis.NG2; OverzichtGebeurtenis.BG2 = Gebeurtenis.BG2; OverzichtGebeurtenis.OG2 = Gebeurtenis.OG2;
                        }
                        if (Histogram.Minuten.Equals(15))
                        {
                            OverzichtGebeurtenis.NG1 = Gebeurtenis.NG1; OverzichtGebeurtenis.BG1 = Gebeurtenis.BG1; OverzichtGebeurtenis.OG1 = Gebeurtenis.OG1;
                        }

                        // A new municipal overview entry hands its GebeurtenisIndex to the kern
                        // entries overlapping it, in the same way as the merge branch above.
                        if (string.IsNullOrWhiteSpace(OverzichtGebeurtenis.Kern))
                        {
                            //De neerslaggebeurtenissen hebben ook die index, waardoor we makkelijk bij de stacktijd kunnen komen met een derde kaartje
                            foreach (HistogramGemeenteGebeurtenis OverzichtSubGebeurtenis in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving) &&
                            !string.IsNullOrWhiteSpace(Parameter.Kern) && Parameter.DatumBegin <= OverzichtGebeurtenis.DatumEind && Parameter.DatumEind >= OverzichtGebeurtenis.DatumBegin))
                            {
                                OverzichtSubGebeurtenis.GebeurtenisIndex = Gebeurtenis.GebeurtenisIndex;
                            }
                        }

                        Veranderd = true;
                    }

                    //Stacktijd
                    switch (ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram))
                    {
                        // T and TV are added to the overview entry by histogram position, for
                        // matched and new entries alike, and only when the event's sum of log10
                        // return periods is positive; an event with T1 at -0.3 adds nothing.
                        case 0:
                            if (Gebeurtenis.T1 > 0)
                            {
                                OverzichtGebeurtenis.T1 += Gebeurtenis.T1;
                                OverzichtGebeurtenis.TV1 += Gebeurtenis.TV1;
                            }
                            break;
                        case 1:
                            if (Gebeurtenis.T2 > 0)
                            {
                                OverzichtGebeurtenis.T2 += Gebeurtenis.T2;
                                OverzichtGebeurtenis.TV2 += Gebeurtenis.TV2;
                            }
                            break;
                        case 2:
                            if (Gebeurtenis.T3 > 0)
                            {
                                OverzichtGebeurtenis.T3 += Gebeurtenis.T3;
                                OverzichtGebeurtenis.TV3 += Gebeurtenis.TV3;
                            }
                            break;
                        case 3:
                            if (Gebeurtenis.T4 > 0)
                            {
                                OverzichtGebeurtenis.T4 += Gebeurtenis.T4;
                                OverzichtGebeurtenis.TV4 += Gebeurtenis.TV4;
                            }
                            break;
                        case 4:
                            if (Gebeurtenis.T5 > 0)
                            {
                                OverzichtGebeurtenis.T5 += Gebeurtenis.T5;
                                OverzichtGebeurtenis.TV5 += Gebeurtenis.TV5;
                            }
                            break;
                        case 5:
                            if (Gebeurtenis.T6 > 0)
                            {
                                OverzichtGebeurtenis.T6 += Gebeurtenis.T6;
                                OverzichtGebeurtenis.TV6 += Gebeurtenis.TV6;
                            }
                            break;
                        case 6:
                            if (Gebeurtenis.T7 > 0)
                            {
                                OverzichtGebeurtenis.T7 += Gebeurtenis.T7;
                                OverzichtGebeurtenis.TV7 += Gebeurtenis.TV7;
                            }
                            break;
                    }
                }

            }

            // FactorenBerekenen runs after both passes for this municipality, and Geladen is set
            // only when everything before it finished without an exception.
            FactorenBerekenen(Gemeente);

            Gemeente.Geladen = true;
        }
        #endregion
    }
}
