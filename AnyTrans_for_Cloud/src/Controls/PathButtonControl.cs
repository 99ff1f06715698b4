using System.Windows.Controls;

namespace AnyTrans_for_Cloud.Controls
{
    /// <summary>
    /// Tool bar button drawn by its path icon content only (Styles.xaml)
    /// </summary>
    public class PathButtonControl : Button
    {
    }
}
