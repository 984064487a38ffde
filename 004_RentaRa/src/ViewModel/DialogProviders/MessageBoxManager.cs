using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;

namespace RentaRa.ViewModel.DialogProviders
{
    /// <summary>
    /// Opens the program's message boxes with a text of the language data (key, the caller's text when the key is missing, and its parameters).
    /// </summary>
    public static class MessageBoxManager
    {
        private static readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        public static bool? ShowAlertDialog(string key, string defaultText, params object[] parameters)
        {
            var alert = new UcAlertMessageBox(_langDataVM.GetLangDictValueWithParameters(key, defaultText, parameters), true,
                _langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"));
            return alert.ShowDialog();
        }

        public static bool? ShowQuestionDialog(string key, string defaultText, params object[] parameters)
        {
            var question = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"),
                _langDataVM.GetLangDictValueWithParameters(key, defaultText, parameters),
                _langDataVM.GetLangDictValue("lblYes", "Yes"), _langDataVM.GetLangDictValue("lblNo", "No"));
            return question.ShowDialog();
        }
    }
}
