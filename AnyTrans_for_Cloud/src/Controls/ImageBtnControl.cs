using System.Windows.Controls;

namespace AnyTrans_for_Cloud.Controls
{
    /// <summary>
    /// Button drawn by its image content only (Styles.xaml)
    /// </summary>
    public class ImageBtnControl : Button
    {
    }
}
