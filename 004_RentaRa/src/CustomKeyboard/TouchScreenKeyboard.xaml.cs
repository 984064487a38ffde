using System.Windows;

namespace RentaRa.CustomKeyboard
{
    /// <summary>
    /// Interaction logic for TouchScreenKeyboard.xaml: the on-screen keyboard; one is open at a time.
    /// </summary>
    public partial class TouchScreenKeyboard : Window
    {
        private static TouchScreenKeyboard _openKeyboard;

        public TouchScreenKeyboard()
        {
            InitializeComponent();
            Loaded += (sender, e) => _openKeyboard = this;
            Closed += (sender, e) =>
            {
                if (ReferenceEquals(_openKeyboard, this))
                {
                    _openKeyboard = null;
                }
            };
        }

        /// <summary>
        /// Closes the keyboard that is open, from outside it (the sales screen, when a tile or folder is touched).
        /// </summary>
        public static void CloseKeyboardExternal()
        {
            _openKeyboard?.Close();
        }
    }
}
