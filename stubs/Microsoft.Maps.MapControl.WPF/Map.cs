// Stand-in for Microsoft.Maps.MapControl.WPF: a map control without tiles that places its layers by a simple
// equirectangular projection of the current view, with drag to pan and wheel to zoom. Not the real library.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF.Core;

namespace Microsoft.Maps.MapControl.WPF
{
    public class MapEventArgs : EventArgs
    {
    }

    [TypeConverter(typeof(Design.ApplicationIdCredentialsProviderConverter))]
    public abstract class CredentialsProvider
    {
    }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public ApplicationIdCredentialsProvider(string applicationId)
        {
            ApplicationId = applicationId;
        }

        public string ApplicationId { get; }
    }

    public class Pushpin : ContentControl
    {
    }

    /// <summary>
    /// Bij zoomniveau z telt een lengtegraad 256 * 2^z / 360 pixels; een breedtegraad telt dat gedeeld door
    /// de cosinus van de breedte van het midden, zodat het beeld rond het midden niet vervormt.
    /// </summary>
    [ContentProperty("Children")]
    public class Map : Control
    {
        private readonly MapLayer Wortel = new MapLayer();
        private Location _center = new Location();
        private double _zoomLevel = 1;
        private LocationRect WachtendBeeld;
        private Point? Sleeppunt;
        private bool Gepland;

        public Map()
        {
            ClipToBounds = true;
            AddLogicalChild(Wortel);
            AddVisualChild(Wortel);
        }

        public event EventHandler<MapEventArgs> ViewChangeEnd;

        public UIElementCollection Children => Wortel.Children;
        public MapMode Mode { get; set; }
        /// <summary>
        /// Only stored: this stub loads no tiles and checks no key, unlike the Bing Maps control.
        /// </summary>
        public CredentialsProvider CredentialsProvider { get; set; }

        public Location Center
        {
            get { return _center; }
            set { _center = value; BeeldGewijzigd(); }
        }

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set { _zoomLevel = value; BeeldGewijzigd(); }
        }

        public LocationRect BoundingRectangle
        {
            get
            {
                Location NW = ViewportPointToLocation(new Point(0, 0));
                Location SE = ViewportPointToLocation(new Point(ActualWidth, ActualHeight));
                return new LocationRect(NW.Latitude, NW.Longitude, SE.Latitude, SE.Longitude);
            }
        }

        private double Schaal => 256 * Math.Pow(2, ZoomLevel) / 360;
        private double Rek => Math.Cos(Center.Latitude * Math.PI / 180);

        /// <summary>
        /// Zonder afmetingen wordt alleen het midden gezet; het zoomniveau volgt zodra de kaart een grootte heeft.
        /// </summary>
        public void SetView(LocationRect boundingRectangle)
        {
            _center = boundingRectangle.Center;
            WachtendBeeld = null;
            if (ActualWidth > 0 && ActualHeight > 0)
            {
                _zoomLevel = Math.Log(Math.Min(ActualWidth / boundingRectangle.Width, ActualHeight * Rek / boundingRectangle.Height) * 360 / 256, 2);
            }
            else
            {
                WachtendBeeld = boundingRectangle;
            }
            BeeldGewijzigd();
        }

        public Location ViewportPointToLocation(Point viewportPoint)
        {
            // Inverse of Punt under the flat projection described above, so away from the centre
            // the result differs from the Web Mercator coordinates that the Bing Maps control
            // gives.
            return new Location(Center.Latitude - (viewportPoint.Y - ActualHeight / 2) * Rek / Schaal, Center.Longitude + (viewportPoint.X - ActualWidth / 2) / Schaal);
        }

        internal Point Punt(Location Locatie)
        {
            return new Point(ActualWidth / 2 + (Locatie.Longitude - Center.Longitude) * Schaal, ActualHeight / 2 - (Locatie.Latitude - Center.Latitude) * Schaal / Rek);
        }

        /// <summary>
        /// Legt alles opnieuw neer en meldt ViewChangeEnd één keer per ronde van de dispatcher, niet tijdens het slepen.
        /// </summary>
        private void BeeldGewijzigd()
        {
            MapLayer.Vernieuwen(Wortel);
            if (!Gepland && Sleeppunt == null)
            {
                Gepland = true;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Gepland = false;
                    ViewChangeEnd?.Invoke(this, new MapEventArgs());
                }));
            }
        }

        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index) => Wortel;
        protected override IEnumerator LogicalChildren => new object[] { Wortel }.GetEnumerator();

        protected override Size MeasureOverride(Size constraint)
        {
            Wortel.Measure(constraint);
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Wortel.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (WachtendBeeld != null)
            {
                SetView(WachtendBeeld);
            }
            else
            {
                BeeldGewijzigd();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Sleeppunt = e.GetPosition(this);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Sleeppunt != null)
            {
                Point Nu = e.GetPosition(this);
                _center = new Location(Center.Latitude - (Sleeppunt.Value.Y - Nu.Y) * Rek / Schaal, Center.Longitude + (Sleeppunt.Value.X - Nu.X) / Schaal);
                Sleeppunt = Nu;
                BeeldGewijzigd();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (Sleeppunt != null)
            {
                Sleeppunt = null;
                ReleaseMouseCapture();
                BeeldGewijzigd();
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            ZoomLevel = Math.Max(1, Math.Min(21, ZoomLevel + e.Delta / 240.0));
        }
    }
}

namespace Microsoft.Maps.MapControl.WPF.Core
{
    /// <summary>
    /// Kaartstijl uit de XAML (bijvoorbeeld "AerialWithLabels"); zonder tegels wordt alleen de naam bewaard.
    /// </summary>
    [TypeConverter(typeof(Design.MapModeConverter))]
    public class MapMode
    {
        internal string Naam { get; set; }
    }
}

namespace Microsoft.Maps.MapControl.WPF.Design
{
    public class MapModeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => new MapMode { Naam = (string)value };
    }

    public class ApplicationIdCredentialsProviderConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => new ApplicationIdCredentialsProvider((string)value);
    }
}
