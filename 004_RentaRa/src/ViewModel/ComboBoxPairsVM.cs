namespace RentaRa.ViewModel.ViewModel
{
    /// <summary>
    /// A key and the text shown for it in a combo box.
    /// </summary>
    public class ComboBoxPairsVM
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public ComboBoxPairsVM(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
