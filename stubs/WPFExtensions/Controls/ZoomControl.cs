// A stand-in for WPFExtensions.Controls.ZoomControl, not the real thing: a content control whose
// ZoomToFill scales its content (a LayoutTransform) so that the whole of it fits in the control.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFExtensions.Controls
{
    public class ZoomControl : ContentControl
    {
        /// <summary>Scales the content so that all of it shows in the control, keeping its proportions.</summary>
        public void ZoomToFill()
        {
            var content = Content as FrameworkElement;
            if (content == null) return;
            // the size of the content before scaling
            double width = double.IsNaN(content.Width) ? content.ActualWidth : content.Width;
            double height = double.IsNaN(content.Height) ? content.ActualHeight : content.Height;
            if (width <= 0 || height <= 0 || ActualWidth <= 0 || ActualHeight <= 0) return;
            double zoom = Math.Min(ActualWidth / width, ActualHeight / height);
            content.LayoutTransform = new ScaleTransform(zoom, zoom);
        }
    }
}
