/*
 * Shows an error message in a modal box titled Paros with a single OK button.
 */
using System.Windows.Forms;

namespace Paros.Utils
{
    public static class MessageHelper
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, "Paros", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
