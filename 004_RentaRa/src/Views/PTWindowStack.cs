using RentaRa.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace RentaRa.Views
{
    /// <summary>
    /// The windows of the program: the one shown now, the ones hidden behind it (to go back to), and the wait cursor.
    /// </summary>
    public static class PTWindowStack
    {
        #region Private Fields

        private static readonly Stack<Window> _hiddenWindows = new Stack<Window>();
        private static Window _setWindow;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// The window shown now; each view sets itself here when it opens. When it closes, the window under it is current again.
        /// </summary>
        public static Window setWindow
        {
            get { return _setWindow; }
            set
            {
                Window under = _setWindow;
                _setWindow = value;
                if (value != null && under != null && !ReferenceEquals(value, under))
                {
                    value.Closed += (sender, e) =>
                    {
                        if (ReferenceEquals(_setWindow, value))
                        {
                            _setWindow = under;
                        }
                    };
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Shows the new window and hides the old one, which GoBackView shows again.
        /// </summary>
        public static void OpenAnotherWindowAndHideOld(Window newWindow, Window oldWindow)
        {
            try
            {
                if (oldWindow != null)
                {
                    _hiddenWindows.Push(oldWindow);
                }

                setWindow = newWindow;
                newWindow.Show();
                newWindow.Activate();
                oldWindow?.Hide();
            }
            catch (Exception ex)
            {
                AppLog.Error("PTWindowStack", "OpenAnotherWindowAndHideOld", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Closes the window shown now and shows again the one it was opened from.
        /// </summary>
        public static void GoBackView()
        {
            try
            {
                if (_hiddenWindows.Count == 0)
                {
                    return;
                }

                Window current = setWindow;
                Window previous = _hiddenWindows.Pop();
                _setWindow = previous;
                previous.Show();
                previous.Activate();
                if (current != null && !ReferenceEquals(current, previous))
                {
                    current.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PTWindowStack", "GoBackView", ex.ToString(), "");
            }
        }

        public static void ShowWaitCursor()
        {
            SetCursor(Cursors.Wait);
        }

        public static void HideWaitCursor()
        {
            SetCursor(null);
        }

        #endregion Public Methods

        #region Private Methods

        private static void SetCursor(Cursor cursor)
        {
            try
            {
                var dispatcher = Application.Current?.Dispatcher;
                if (dispatcher == null)
                {
                    return;
                }

                if (dispatcher.CheckAccess())
                {
                    Mouse.OverrideCursor = cursor;
                }
                else
                {
                    dispatcher.Invoke(() => Mouse.OverrideCursor = cursor);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PTWindowStack", "SetCursor", ex.ToString(), "");
            }
        }

        #endregion Private Methods
    }
}
