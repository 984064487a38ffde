/*
 * Marks the selected basket line as waste or defective and closes the waste dialog with a true
 * result. The dialog hands itself over in a Messenger message so the command can set its
 * DialogResult, and the caller sets SelectedTile before showing it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Model.VM;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// Records a basket line as waste ("Svinn") or defective ("Defekt"); the dialog's result is true when one is chosen.
    /// </summary>
    public class WasteViewModel : ViewModelBase
    {
        private TilesVM _selectedTile;
        private WasteView _wasteView;

        public WasteViewModel()
        {
            // Keeps the last view sent under this token, so a later WasteView replaces an earlier
            // one.
            Messenger.Default.Register<WasteView>(nameof(WasteViewModel), nameof(WasteViewModel), view => _wasteView = view);
            WasteTypeCommand = new RelayCommand<string>(WasteTypeCommandExecute);
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
        }

        public ICommand WasteTypeCommand { get; }

        public ICommand CloseCommand { get; }

        public TilesVM SelectedTile
        {
            get => _selectedTile;
            set => Set(ref _selectedTile, value);
        }

        private void WasteTypeCommandExecute(string wasteType)
        {
            try
            {
                if (SelectedTile == null)
                {
                    return;
                }

                if (SelectedTile.WasteData == null)
                {
                    SelectedTile.WasteData = new WasteVM();
                }
                // The command parameter is stored as given, and IsProductDefective is set for
                // either type.
                SelectedTile.WasteData.WasteTypeDBValue = wasteType;
                SelectedTile.IsProductDefective = true;

                if (_wasteView != null)
                {
                    // Setting DialogResult closes a window opened with ShowDialog. CloseCommand
                    // closes without setting it, so ShowDialog then returns false.
                    _wasteView.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("WasteViewModel", "WasteTypeCommandExecute", ex.ToString(), "");
            }
        }
    }
}
