/*
 * Shows a WPF message box with text, caption, buttons and icon, and returns which button closed
 * it.
 */
using System.Windows;

namespace LanvoRo.LanvoRoMessageBox
{
    public static class MyMsgBox
    {
        public static MessageBoxResult Show(string text, string caption,
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            return MessageBox.Show(text, caption, button, icon);
        }
    }
}
