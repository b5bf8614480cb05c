// A stand-in for WPFExtensions.Controls.ZoomControl, not the real thing: a content control that
// scales its content by Zoom (a LayoutTransform), with ZoomToFill fitting the whole content in it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFExtensions.Controls
{
    public class ZoomControl : ContentControl
    {
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(ZoomControl), new PropertyMetadata(1.0, (d, e) => ((ZoomControl)d).ApplyZoom()));

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>Scales the content so that all of it shows in the control, keeping its proportions.</summary>
        public void ZoomToFill()
        {
            var content = Content as FrameworkElement;
            if (content == null) return;
            // the size of the content before scaling
            double width = double.IsNaN(content.Width) ? content.ActualWidth : content.Width;
            double height = double.IsNaN(content.Height) ? content.ActualHeight : content.Height;
            if (width <= 0 || height <= 0 || ActualWidth <= 0 || ActualHeight <= 0) return;
            Zoom = Math.Min(ActualWidth / width, ActualHeight / height);
        }

        private void ApplyZoom()
        {
            var content = Content as FrameworkElement;
            if (content != null) content.LayoutTransform = new ScaleTransform(Zoom, Zoom);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ApplyZoom();
        }
    }
}
