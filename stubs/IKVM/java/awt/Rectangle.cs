// Stand-in for java.awt.Rectangle (not the real thing): an area with its top-left corner at (x, y).
namespace java.awt
{
    public class Rectangle : java.lang.Object
    {
        public int x, y, width, height;

        public Rectangle(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>True when the point lies inside: left and top edges included, right and bottom excluded.</summary>
        public bool contains(double px, double py)
        {
            return px >= x && py >= y && px < x + width && py < y + height;
        }
    }
}
