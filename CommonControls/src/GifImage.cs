using System.Windows.Controls;

namespace CommonControls
{
    /// <summary>
    /// Image element used for the "loading" picture of GESCOMValidation; nothing sets more than the
    /// inherited Image members on it.
    /// </summary>
    public class GifImage : Image
    {
    }
}
