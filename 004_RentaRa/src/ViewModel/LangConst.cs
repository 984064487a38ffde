namespace RentaRa.ViewModel.ViewModel
{
    /// <summary>
    /// Keys of the language texts (LanguageDataViewModel) that the code names with nameof.
    /// </summary>
    public static class LangConst
    {
        public const string ApplicationTitle = nameof(ApplicationTitle);
        public const string ShowCardBrandAndMaskBeforeReturn = nameof(ShowCardBrandAndMaskBeforeReturn);
        public const string TerminalPaymentType = nameof(TerminalPaymentType);
        public const string lblNo = nameof(lblNo);
        public const string lblYes = nameof(lblYes);
    }
}
