using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// デザイナーで背景色を設定するボタン/A button whose colours the designers set
    /// </summary>
    public class ColorButton : Button
    {
    }
}
