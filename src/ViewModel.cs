/*
 * Builds and holds the application's shared state: the settings objects, four radar datasets, an
 * axis value list, legend lists, and collections for showers, radar events, Netatmo searches and
 * stations, municipalities and reports. The constructor creates each of these, so callers find
 * empty collections instead of null. NetatmoAuth and Operators are not created here and stay null
 * until they are assigned. ViewModel raises no change notices of its own, so bound views do not
 * see a whole collection being replaced, although they do see items added to one.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Newtonsoft.Json;
using NGif;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace ValneMex
{
    public class ViewModel
    {
        public ViewModel()
        {
            // Twelve axis values, the multiples of 5 from 5 to 60.
            Assen = new List<int>() { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60 };

            // The version number is set inside the initializer, before any handler can be attached
            // to the new settings object.
            Instellingen = new Instellingen() { VersieNummer = "5.0" };
            // Each of the four datasets gets a code, a web location and an empty echo collection.
            // Only the first one gets a local folder, under the application base directory, so Pad
            // is null for the other three.
            Datasets = new ObservableCollection<Dataset>()
            {
                new Dataset()
                {
                    Code = "mfbs",
                    WebCode = "https://radar-data.example/mfbs",
                    Pad = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datasets", "mfbs"),
                    GrondEchos = new ObservableCollection<GrondEcho>()
                },
                new Dataset()
                {
                    Code = "recor",
                    WebCode = "https://radar-data.example/recor",
                    GrondEchos = new ObservableCollection<GrondEcho>()
                },
                new Dataset()
                {
                    Code = "rfcor",
                    WebCode = "https://radar-data.example/rfcor",
                    GrondEchos = new ObservableCollection<GrondEcho>()
                },
                new Dataset()
                {
                    Code = "rtcor",
                    WebCode = "https://radar-data.example/rtcor",
                    GrondEchos = new ObservableCollection<GrondEcho>()
                }
            };

            // The NetatmoInstellingen constructor already fills in a duration of 72 and a date two
            // days before today.
            NetatmoInstellingen = new NetatmoInstellingen();
            RadarInstellingen = new RadarInstellingen();
            ExtraInstellingen = new ExtraInstellingen();
            NetatmoBlacklist = new ObservableCollection<NetatmoStationBlacklist>();

            // All four legend lists start empty.
            NeerslagLegendas = new ObservableCollection<Legenda>();
            FrequentieLegendas = new ObservableCollection<Legenda>();
            BedekkingLegendas = new ObservableCollection<Legenda>();
            HerhalingstijdLegendas = new ObservableCollection<Legenda>();

            Buien = new ObservableCollection<Bui>();
            RadarGebeurtenissen = new ObservableCollection<RadarGebeurtenis>();
            NetatmoZoekopdrachten = new ObservableCollection<NetatmoZoekopdracht>();
            NetatmoStations = new ObservableCollection<NetatmoStation>();
            Gemeenten = new ObservableCollection<Gemeente>();
            Meldingen = new ObservableCollection<Melding>();
        }

        public ObservableCollection<Dataset> Datasets { get; set; }
        public List<int> Assen { get; set; }

        public Instellingen Instellingen { get; set; }
        public NetatmoInstellingen NetatmoInstellingen { get; set; }
        public RadarInstellingen RadarInstellingen { get; set; }
        public ExtraInstellingen ExtraInstellingen { get; set; }
        public ObservableCollection<NetatmoStationBlacklist> NetatmoBlacklist { get; set; }

        public ObservableCollection<Legenda> NeerslagLegendas { get; set; }
        public ObservableCollection<Legenda> FrequentieLegendas { get; set; }
        public ObservableCollection<Legenda> BedekkingLegendas { get; set; }
        public ObservableCollection<Legenda> HerhalingstijdLegendas { get; set; }

        public ObservableCollection<Bui> Buien { get; set; }
        public ObservableCollection<RadarGebeurtenis> RadarGebeurtenissen { get; set; }
        public ObservableCollection<NetatmoZoekopdracht> NetatmoZoekopdrachten { get; set; }
        public NetatmoAuth NetatmoAuth { get; set; }
        public ObservableCollection<NetatmoStation> NetatmoStations { get; set; }
        public ObservableCollection<Gemeente> Gemeenten { get; set; }
        public ObservableCollection<Melding> Meldingen { get; set; }
        public List<string> Operators { get; set; }
    }
}
