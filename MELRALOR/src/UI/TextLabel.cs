using System.Windows.Controls;

namespace MELRALOR.UI
{
    /// <summary>
    /// A label that shows its Text as a TextBlock does.
    /// </summary>
    public class TextLabel : TextBlock
    {
    }
}
