using System.Drawing;

namespace RalviFen
{
    public class AuthPage : Page
    {
        public readonly LoaderForm F;
        /// <summary>
        /// Left edge and width of the form column, centred in the window.
        /// </summary>
        public readonly int CX, CW = 320;

        public AuthPage(LoaderForm f)
        {
            F = f;
            CX = (f.ClientSize.Width - CW) / 2;
            Cards.Add(new Rectangle(CX - 40, 56, CW + 80, 468));
        }
    }
}
