/*
 * Defines four resource dictionaries (CommonSkin, CommonSkin_DarkTheme, CustomKeyboard_DarkTheme
 * and CustomKeyboard), each carrying the same pair of window event handlers. The Loaded handler
 * reads the sending window's type and name. The SizeChanged handler logs the size of the last
 * window in the application's window list against the primary screen. It forces that window back
 * to maximized when it is smaller than the screen in either dimension. The classes share no state,
 * so a change to one handler must be repeated in every class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RentaRa.Common
{
    /// <summary>
    /// Interaction logic for CommonSkin.xaml
    /// </summary>
    public partial class CommonSkin : ResourceDictionary
    {
        public CommonSkin()        
        {
            
        }
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender is cast directly, so this handler may only be attached to a Window; any
            // other sender throws InvalidCastException here.
            Window win = (Window)sender;
            var str = win.GetType();
            var Name = win.Name;
        }
        private void MyWindow_SizeChanged(object sender, RoutedEventArgs e)
        {
            // The window is taken as the last entry of Application.Current.Windows rather than
            // from sender, so it acts on whichever window is listed last; with no open windows the
            // index is -1 and the lookup throws.
            Window currWin = Application.Current.Windows[(Application.Current.Windows.Count - 1)];
            AppLog.Info("currWin.Name" + currWin.Name + "currWin.Height " + currWin.Height + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenHeight);
            AppLog.Info("currWin.Width " + currWin.Width + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenWidth);
            // Example: a 1280 by 720 window on a 1920 by 1080 primary screen is smaller in both
            // dimensions and is re-maximized; a window at least as large as the screen in both
            // dimensions is left alone.
            if (currWin.Height < SystemParameters.PrimaryScreenHeight || currWin.Width < SystemParameters.PrimaryScreenWidth)
            {
                // Stepping through Normal first makes the Maximized assignment a real state
                // change, so WPF maximizes the window again even when it already reports
                // Maximized.
                currWin.WindowState = WindowState.Normal;
                currWin.WindowState = WindowState.Maximized;
            }
        }
    }
    /// <summary>
    /// Interaction logic for CommonSkin_DarkTheme.xaml
    /// </summary>
    public partial class CommonSkin_DarkTheme : ResourceDictionary
    {
        public CommonSkin_DarkTheme()        
        {
            
        }
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Same cast rule as in CommonSkin: only a Window may raise this event.
            Window win = (Window)sender;
            var str = win.GetType();
            var Name = win.Name;
        }
        private void MyWindow_SizeChanged(object sender, RoutedEventArgs e)
        {
            // Acts on the last listed window, not the sender, and throws when no window is open.
            Window currWin = Application.Current.Windows[(Application.Current.Windows.Count - 1)];
            AppLog.Info("currWin.Name" + currWin.Name + "currWin.Height " + currWin.Height + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenHeight);
            AppLog.Info("currWin.Width " + currWin.Width + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenWidth);
            if (currWin.Height < SystemParameters.PrimaryScreenHeight || currWin.Width < SystemParameters.PrimaryScreenWidth)
            {
                // The Normal step keeps the following Maximized assignment from being a no-op.
                currWin.WindowState = WindowState.Normal;
                currWin.WindowState = WindowState.Maximized;
            }
        }
    }
    public class CustomKeyboard_DarkTheme : ResourceDictionary
    {
        public CustomKeyboard_DarkTheme()
        {

        }
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a Window sender survives this cast.
            Window win = (Window)sender;
            var str = win.GetType();
            var Name = win.Name;
        }
        private void MyWindow_SizeChanged(object sender, RoutedEventArgs e)
        {
            // Same last-window lookup and empty-list failure as the classes above.
            Window currWin = Application.Current.Windows[(Application.Current.Windows.Count - 1)];
            AppLog.Info("currWin.Name" + currWin.Name + "currWin.Height " + currWin.Height + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenHeight);
            AppLog.Info("currWin.Width " + currWin.Width + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenWidth);
            if (currWin.Height < SystemParameters.PrimaryScreenHeight || currWin.Width < SystemParameters.PrimaryScreenWidth)
            {
                currWin.WindowState = WindowState.Normal;
                currWin.WindowState = WindowState.Maximized;
            }
        }
    }
    public class CustomKeyboard : ResourceDictionary
    {
        public CustomKeyboard()
        {

        }
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a Window sender survives this cast.
            Window win = (Window)sender;
            var str = win.GetType();
            var Name = win.Name;
        }
        private void MyWindow_SizeChanged(object sender, RoutedEventArgs e)
        {
            // Same last-window lookup; this copy must stay in step with the other three.
            Window currWin = Application.Current.Windows[(Application.Current.Windows.Count - 1)];
            AppLog.Info("currWin.Name" + currWin.Name + "currWin.Height " + currWin.Height + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenHeight);
            AppLog.Info("currWin.Width " + currWin.Width + "SystemParameters.PrimaryScreenHeight :" + SystemParameters.PrimaryScreenWidth);
            if (currWin.Height < SystemParameters.PrimaryScreenHeight || currWin.Width < SystemParameters.PrimaryScreenWidth)
            {
                currWin.WindowState = WindowState.Normal;
                currWin.WindowState = WindowState.Maximized;
            }
        }
    }
}
