/*
 * Supplies fixed, semi-transparent brushes and picks one per zone type, so shapes painted with
 * them let underlying content show through.
 */
using System.Windows.Media;

namespace PeldaRa
{
    /// <summary>
    /// Classe de gestion de la couleurs
    /// </summary>
    public static class DesignColor
    {
        /// <summary>
        /// Alpha 51 of 255 gives about 20% opacity; every brush here shares that alpha and differs
        /// only in RGB, e.g. pure red for this fallback.
        /// </summary>
        public static readonly SolidColorBrush DefaultColor = new SolidColorBrush(Color.FromArgb(51,255,0,0));
        public static readonly SolidColorBrush IdentifiantColor = new SolidColorBrush(Color.FromArgb(51, 0, 255, 0));
        public static readonly SolidColorBrush IndexColor = new SolidColorBrush(Color.FromArgb(51, 0, 0, 255));
        public static readonly SolidColorBrush KeyWordColor = new SolidColorBrush(Color.FromArgb(51, 255, 255, 0)); // jaune
        public static readonly SolidColorBrush KeyWordSearchZoneColor = new SolidColorBrush(Color.FromArgb(51, 255, 0, 255));
        public static readonly SolidColorBrush RegexSearchZoneColor = new SolidColorBrush(Color.FromArgb(51, 255, 165, 0));

        /// <summary>
        /// methode de renvoie la couleur en fonction du type de Zone
        /// </summary>
        /// <param name="typeZone"></param>
        /// <returns></returns>
        public static SolidColorBrush GetRectangleColor(TypeZone typeZone)
        {
            // Identificateur maps to green and Index to blue; any other zone type falls through to
            // the red default brush.
            switch (typeZone)
            {
                case TypeZone.Identificateur:
                    return IdentifiantColor;
                case TypeZone.Index:
                    return IndexColor;
            }
            return DefaultColor;
        }
    }
}
