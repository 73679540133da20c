using System.Windows;

namespace DemoWinApp.Extensions
{
    static public class NotificationExtension
    {
        static public void ShowAlert(string msg)
        {
            

        }
    }
}
