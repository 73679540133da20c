/*
 * Shows a message in a Windows Forms message box.
 */
using System.Windows;
using System.Windows.Forms;

namespace DemoWinApp.Extensions
{
    static public class NotificationExtension
    {
        static public void ShowAlert(string msg)
        {
            MessageBox.Show(msg);
        }
    }
}
