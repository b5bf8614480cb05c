// Part of the WPFExtensions stand-in: 013 imports this namespace but uses nothing from it.
namespace WPFExtensions.Controls.BoxTypeProviders
{
    internal static class Marker { }
}
