using System.Drawing;

namespace RalviFen
{
    public class AuthPage : Page
    {
        public readonly LoaderForm F;
        /// <summary>
        /// Left edge and width of the form column, centred in the window.
        /// </summary>
        public readonly int ColumnX, ColumnWidth = 320;

        public AuthPage(LoaderForm f)
        {
            F = f;
            ColumnX = (f.ClientSize.Width - ColumnWidth) / 2;
            Cards.Add(new Rectangle(ColumnX - 40, 56, ColumnWidth + 80, 468));
        }
    }
}
