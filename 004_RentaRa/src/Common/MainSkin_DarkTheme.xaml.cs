/*
 * Code-behind for a WPF resource dictionary with two window event handlers: one reads the window
 * name on load, the other logs the window's size and pushes a window back to maximized when its
 * size changes.
 */
using System.Windows;

namespace RentaRa.Common
{
    public partial class MainSkin_DarkTheme : ResourceDictionary
    {
        #region Public Constructors

        public MainSkin_DarkTheme()
        {
        }

        #endregion Public Constructors

        #region Private Methods

        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            var windowName = window.Name;
        }

        private void MyWindow_SizeChanged(object sender, RoutedEventArgs e)
        {
            var currWin = (Window)sender;
            AppLog.Info("currWin.Name" + currWin.Name + "currWin.Height " + currWin.Height + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenHeight);
            AppLog.Info("currWin.Width " + currWin.Width + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenWidth);
            // Any state other than Maximized, minimized included, passes the first test. The
            // window is then re-maximized if either dimension is below the primary screen's.
            if (currWin.WindowState != WindowState.Maximized && (currWin.Height < SystemParameters.PrimaryScreenHeight || currWin.Width < SystemParameters.PrimaryScreenWidth))
            {
                currWin.WindowState = WindowState.Normal;
                currWin.WindowState = WindowState.Maximized;
            }
        }

     

        #endregion Private Methods
    }
}
