/*
 * Extends the map control's polygon with a bindable brush property registered as Vulling, whose
 * change callback copies each new value onto the polygon's own Fill. The registered default of
 * white is not copied by itself, because the callback runs only when the value changes.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF;

namespace ValneMex
{
    public partial class MapPolygonExtended : MapPolygon
    {
        /// <summary>
        /// Registered under the name Vulling, which is the name that bindings and XAML refer to,
        /// not the field name.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Vulling", typeof(Brush), typeof(MapPolygonExtended), new PropertyMetadata(Brushes.White, OnFillPropertyChanged));
        public Brush Vulling
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        private static void OnFillPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            (dependencyObject as MapPolygonExtended).VullingAanpassen();
        }

        private void VullingAanpassen()
        {
            Fill = Vulling;
        }
    }
}
