// Stand-in for Microsoft.Maps.MapControl.WPF: layers and shapes that the map places by its projection. Not the real library.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>
    /// Een laag beslaat de hele kaart. Een kind met Position komt met zijn linkerbovenhoek op dat punt; lagen,
    /// vormen en andere kinderen vullen de laag.
    /// </summary>
    public class MapLayer : Panel
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached("Position", typeof(Location), typeof(MapLayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static readonly DependencyProperty MapProjectionProperty = DependencyProperty.RegisterAttached("MapProjection", typeof(object), typeof(MapLayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static void SetPosition(DependencyObject element, Location position)
        {
            element.SetValue(PositionProperty, position);
        }

        public void AddChild(UIElement element, Location location)
        {
            SetPosition(element, location);
            Children.Add(element);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement Kind in InternalChildren)
            {
                Kind.Measure(Kind.GetValue(PositionProperty) == null ? availableSize : new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Map Kaart = ZoekKaart(this);
            foreach (UIElement Kind in InternalChildren)
            {
                Location Positie = (Location)Kind.GetValue(PositionProperty);
                if (Positie == null || Kaart == null)
                {
                    Kind.Arrange(new Rect(finalSize));
                }
                else
                {
                    Kind.Arrange(new Rect(Kaart.Punt(Positie), Kind.DesiredSize));
                }
            }
            return finalSize;
        }

        internal static Map ZoekKaart(DependencyObject Element)
        {
            while (Element != null && !(Element is Map))
            {
                Element = VisualTreeHelper.GetParent(Element);
            }
            return Element as Map;
        }

        internal static void Vernieuwen(MapLayer Laag)
        {
            Laag.InvalidateArrange();
            foreach (UIElement Kind in Laag.Children)
            {
                if (Kind is MapLayer SubLaag)
                {
                    Vernieuwen(SubLaag);
                }
                else if (Kind is MapShapeBase Vorm)
                {
                    Vorm.InvalidateMeasure();
                    Vorm.InvalidateVisual();
                }
            }
        }
    }

    /// <summary>
    /// Tekent Locations als lijn door de punten in kaartpixels; de laag legt de vorm over de hele kaart.
    /// </summary>
    public abstract class MapShapeBase : Shape
    {
        private LocationCollection _locations;

        public LocationCollection Locations
        {
            get { return _locations; }
            set { _locations = value; InvalidateMeasure(); InvalidateVisual(); }
        }

        internal abstract bool Gesloten { get; }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Map Kaart = MapLayer.ZoekKaart(this);
                if (Kaart == null || Locations == null || Locations.Count == 0)
                {
                    return Geometry.Empty;
                }
                StreamGeometry Figuur = new StreamGeometry();
                using (StreamGeometryContext Pen = Figuur.Open())
                {
                    Pen.BeginFigure(Kaart.Punt(Locations[0]), Gesloten, Gesloten);
                    Pen.PolyLineTo(Locations.Skip(1).Select(Kaart.Punt).ToList(), true, true);
                }
                Figuur.Freeze();
                return Figuur;
            }
        }
    }

    public class MapPolygon : MapShapeBase
    {
        internal override bool Gesloten => true;
    }

    public class MapPolyline : MapShapeBase
    {
        internal override bool Gesloten => false;
    }
}
