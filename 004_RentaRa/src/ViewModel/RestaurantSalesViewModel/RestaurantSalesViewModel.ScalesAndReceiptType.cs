/*
 * Reads a product's weight from serial-port scales and handles several till actions: the receipt
 * delivery choice, change tracking for bonged lines, the waste and condiment dialogs, label
 * printing, gift card and payment objects, and sorting of search results. Weighing is a blocking
 * handshake. GetWeight resets a shared reset event, sends a one-byte request and waits. The
 * DataReceived handler or the response timer then stores a result and sets the event. They share
 * ChangedPriceOrWeightTile, IsWrongPackage and _eventSetFromTimer, so the tile must be chosen
 * before GetWeight runs. Search sorting keeps its state across calls in _lastSelectedSearchMode
 * and _isSortingProductsByAscending.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Elapsed handler of the response timer, reached when the scales have not answered in
        /// time. It stops the timer first so it cannot fire again during this wait, then stores a
        /// zero weight marked as a wrong package and releases the blocked WaitWeightFromScales.
        /// </summary>
        private void ResponseFromScalesNotFound(object sender, ElapsedEventArgs e)
        {
            _scalesResponseTimer.Stop();
            // Set before the event is released so that WaitWeightFromScales, once it wakes, sees
            // the timer already stopped and leaves it alone.
            _eventSetFromTimer = true;
            IncorrectDataInSerialPortBehavior();

            // Data may have arrived at nearly the same moment and already set the event, so it is
            // set only when still unset.
            if (!_onSerialPortDataReceivedManualResetEvent.IsSet)
            {
                _onSerialPortDataReceivedManualResetEvent.Set();
            }
        }

        //OPENING THE PORT OF THE SCALES
        private void SetWeightCom()
        {
            try
            {
                // The null-conditional turns a missing setting into null, which the empty check
                // below catches together with a blank or whitespace-only name.
                var portName = PosHandler.WeightMachineComPort?.Trim();
                if (string.IsNullOrEmpty(portName))
                {
                    AppLog.Error("RestaurantSalesViewModel", "SetWeightCom", "No serial port for the scales (PosSettings.WeightMachineComPort)", "");
                    // The port stays closed here. A later write in SendRequestToScales then fails,
                    // and its catch zeroes the quantity.
                    return;
                }

                serialPort1.PortName = portName;
                // The handler is attached before Open so no reply can arrive unhandled. If Open
                // throws, the exception is logged below and the handler stays attached.
                serialPort1.DataReceived += SerialPortDataReceived;
                serialPort1.Open();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SetWeightCom", ex.ToString(), "");
            }
        }

        //ASKING THE SCALES AND WAITING FOR THE WEIGHT
        private void GetWeight()
        {
            // Cleared before the request goes out, so a signal left over from an earlier reply
            // cannot end this wait at once.
            _onSerialPortDataReceivedManualResetEvent.Reset();
            SendRequestToScales();
            // Blocks the calling thread until the data handler or the timeout handler sets the
            // event.
            WaitWeightFromScales();
        }

        /// <summary>
        /// Weighs a product that requires weight (a connected product): the weight from the scales becomes its quantity;
        /// without scales, the weight is entered by hand when isEnterWeight.
        /// </summary>
        public void CheckforWeight(TilesVM tile, bool isEnterWeight)
        {
            try
            {
                // Must be assigned before GetWeight, because the DataReceived handler reads this
                // tile's WeightUnit to scale the reading.
                ChangedPriceOrWeightTile = tile;
                if (ModulesHandler.IsActiveProductScale && PosHandler.IsWeightMachineAvailable)
                {
                    GetWeight();
                    // IsWrongPackage is false only after a numeric reply was parsed. Example: the
                    // scales answer with a reading normalized to 1.25, so the tile quantity
                    // becomes 1.25. After a timeout or bad data, control falls through to manual
                    // entry when isEnterWeight is true.
                    if (!IsWrongPackage)
                    {
                        tile.Quantity = ChangedQuantity;
                        return;
                    }
                }

                if (isEnterWeight)
                {
                    EnterPriceOrWeight(tile);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CheckforWeight", ex.ToString(), "");
            }
        }

        //SENDING THE REQUEST
        private void SendRequestToScales()
        {
            try
            {
                // Both buffers are emptied first so that stale bytes from an earlier exchange are
                // not parsed as the answer to this request.
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.Write(new byte[] { 0x05 }, 0, 1);
            }
            catch
            {
                // On a write failure the tile and the quantity text are zeroed.
                // WaitWeightFromScales still runs afterwards and ends only through data or the
                // timer.
                ChangedPriceOrWeightTile.Quantity = 0;
                TxtQuantity = "00";
            }
        }

        //WAITING THE RESPONSE
        private void WaitWeightFromScales()
        {
            // If a reply already set the event, the timer is not started and the wait is skipped.
            // Wait has no timeout of its own, so the timer is the only other way out.
            if (!_onSerialPortDataReceivedManualResetEvent.IsSet)
            {
                _scalesResponseTimer.Start();
                _onSerialPortDataReceivedManualResetEvent.Wait();
            }

            // When the timer released the wait, it has already stopped itself. Otherwise data
            // arrived first and the still-running timer is stopped here.
            if (!_eventSetFromTimer)
            {
                _scalesResponseTimer.Stop();
            }

            if (_onSerialPortDataReceivedManualResetEvent.IsSet)
            {
                // Leaves the event unset for the next weighing, in addition to the reset at the
                // start of GetWeight.
                _onSerialPortDataReceivedManualResetEvent.Reset();
            }

            // Cleared so the next round starts with the timer assumed to be still running.
            _eventSetFromTimer = false;
        }

        //READING THE RESPONSE
        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs args)
        {
            // SerialPort raises DataReceived on a secondary thread, so this runs while GetWeight
            // is blocked. A return of -1 means reading failed, and IsWrongPackage means the text
            // was not numeric. Either case stores zero.
            decimal response = GetReceivedDataFromSerialPort();

            if (!IsWrongPackage && response != -1)
            {
                HandleReceivedDataFromSerialPort(response, ChangedPriceOrWeightTile.WeightUnit);
            }
            else
            {
                IncorrectDataInSerialPortBehavior();
            }

            // Always set, whatever the outcome, so the waiting thread is released.
            _onSerialPortDataReceivedManualResetEvent.Set();
        }

        private decimal GetReceivedDataFromSerialPort()
        {
            try
            {
                // ReadExisting returns everything buffered, and Remove(5) keeps only the first
                // five characters. A string of exactly five characters passes through unchanged,
                // but fewer than five makes Remove throw, giving -1. TryParse uses the current
                // culture. When parsing fails, currentWeight is 0 and the flag is raised.
                bool isWeightNumeric = decimal.TryParse(serialPort1.ReadExisting().Remove(5), out decimal currentWeight);
                IsWrongPackage = !isWeightNumeric;
                return currentWeight;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// The raw reading is treated as grams and converted to the tile's unit. Example: 1250
        /// gives 12.5 for "hg", 1250 for "g", and 1.25 for anything else, including a null unit,
        /// which a string switch also sends to default.
        /// </summary>
        private void HandleReceivedDataFromSerialPort(decimal currentWeightInGrams, string weightUnit)
        {
            decimal normalizedWeightValue;

            switch (weightUnit)
            {
                case "hg":
                    normalizedWeightValue = currentWeightInGrams / (decimal)100;
                    break;
                case "g":
                    normalizedWeightValue = currentWeightInGrams;
                    break;
                default: // Assuming "kg"
                    normalizedWeightValue = currentWeightInGrams / 1000;
                    break;
            }

            SetRawData(normalizedWeightValue);
        }

        private void SetRawData(decimal value)
        {
            try
            {
                ChangedQuantity = value;
                // The "N" format applies the culture's group separator and default decimal digits,
                // so 1.25 becomes "1.25" under an English culture.
                ChangedTxtQuantity = value.ToString("N", CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), "SetRawData", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Shared failure path for timeouts and unreadable replies: a zero quantity plus the flag
        /// that makes CheckforWeight fall back to manual entry.
        /// </summary>
        private void IncorrectDataInSerialPortBehavior()
        {
            SetRawData(0);
            IsWrongPackage = true;
        }

        /// <summary>
        /// Raises change notifications so bindings see the weighing outcome. It is written from the
        /// serial and timer threads as well as the UI thread.
        /// </summary>
        private bool IsWrongPackage
        {
            get => _isWrongPackage;
            set
            {
                _isWrongPackage = value;
                RaisePropertyChanged("IsWrongPackage");
            }
        }

        private decimal ChangedQuantity
        {
            get => _changedQuantity;
            set
            {
                _changedQuantity = value;
                RaisePropertyChanged("ChangedQuantity");
            }
        }

        private string ChangedTxtQuantity
        {
            get => _changedTxtQuantity;
            set
            {
                _changedTxtQuantity = value;
                RaisePropertyChanged("ChangedTxtQuantity");
            }
        }

        public ICommand PaymentTypeCommand { get; set; }
        public ICommand PaymentTypeSelectedCommand { get; set; }

        /// <summary>
        /// Only opens the receipt type menu. The choice is handled by PaymentTypeSelectedExecute.
        /// </summary>
        private void PaymentTypeCommandExecute()
        {
            IsVisiblePaymentMenu = "Visible";
        }

        /// <summary>
        /// The parameter must be a string. Any other type throws on the cast, which is logged after
        /// the menu has already been collapsed.
        /// </summary>
        private void PaymentTypeSelectedExecute(object type)
        {
            try
            {
                IsVisiblePaymentMenu = "Collapsed";

                // 0 = print, 1 = email, 2 = sms, 3 = Clear, anything else = cancel selection
                string selectedType = (string)type;
                var searchCustomersViewModelMessage = new CustomersVM();
                // MVVM Light delivers messages synchronously, so anything a recipient registered
                // under this token sets on the object is already present when the email and sms
                // cases read Email and PhoneNumber.
                Messenger.Default.Send(searchCustomersViewModelMessage, "SearchCustomersViewModel_GetCustomer");

                switch (selectedType)
                {
                    case "0":
                        ReceiptTypeTxt = _langDataVM.GetLangDictValue("btnPrint", "Print");
                        ReceiptTypeValue = "";
                        ReceiptTypeDBTxt = "print";
                        break;
                    case "1":
                    {
                        UcInputBox emailInputWindow;
                        string customerEmail = "";

                        // Prefill order: an address chosen earlier for an email receipt is offered
                        // first, then the current customer's email, otherwise an empty box.
                        if (ReceiptTypeDBTxt.Equals("email"))
                        {
                            customerEmail = ReceiptTypeValue;
                        }

                        if ((string.IsNullOrWhiteSpace(customerEmail)) && searchCustomersViewModelMessage != null && (!string.IsNullOrWhiteSpace(searchCustomersViewModelMessage.Email)))
                        {
                            customerEmail = searchCustomersViewModelMessage.Email;
                        }

                        emailInputWindow =
                            new UcInputBox(_langDataVM.GetLangDictValue("ApplicationTitle",
                                    "SelviNix"),
                                _langDataVM.GetLangDictValue("msgEnterEmailAddress",
                                    "Please enter email address."),
                                customerEmail,
                                true, _langDataVM.GetLangDictValue("Ok", "OK"), 99,
                                false, true, ValidationType.Email);

                        // Only a confirmed dialog changes the receipt type. Cancelling keeps
                        // whatever type and value were chosen before.
                        if (emailInputWindow.ShowDialog() == true)
                        {
                            ReceiptTypeTxt = _langDataVM.GetLangDictValue("lblEmailAddress", "Email Address");
                            ReceiptTypeValue = emailInputWindow.Answer;
                            ReceiptTypeDBTxt = "email";
                        }
                        break;
                    }
                    case "2":
                    {
                        UcInputBox phoneInputWindow;
                        string customerPhone = "";

                        // Same prefill order as the email case, using the earlier sms number and
                        // then the customer's phone number.
                        if (ReceiptTypeDBTxt.Equals("sms"))
                        {
                            customerPhone = ReceiptTypeValue;
                        }

                        if ((string.IsNullOrWhiteSpace(customerPhone)) && searchCustomersViewModelMessage != null && (!string.IsNullOrWhiteSpace(searchCustomersViewModelMessage.PhoneNumber)))
                        {
                            customerPhone = searchCustomersViewModelMessage.PhoneNumber;
                        }

                        phoneInputWindow =
                            new UcInputBox(_langDataVM.GetLangDictValue("ApplicationTitle",
                                    "SelviNix"),
                                _langDataVM.GetLangDictValue("msgEnterPhoneNumber",
                                    "Please enter phone number."),
                                customerPhone,
                                true, _langDataVM.GetLangDictValue("Ok", "OK"), 99,
                                false, true, ValidationType.PhNo);

                        // A confirmed number switches the receipt to sms. A cancelled dialog
                        // leaves the previous choice untouched.
                        if (phoneInputWindow.ShowDialog() == true)
                        {
                            ReceiptTypeTxt = _langDataVM.GetLangDictValue("lblSMS", "Phone Number");
                            ReceiptTypeValue = phoneInputWindow.Answer;
                            ReceiptTypeDBTxt = "sms";
                        }
                        break;
                    }
                    case "3":
                        // Clearing empties all three receipt fields, so neither email nor sms text
                        // is reused for prefill next time.
                        ReceiptTypeTxt = string.Empty;
                        ReceiptTypeValue = string.Empty;
                        ReceiptTypeDBTxt = string.Empty;
                        IsVisiblePaymentMenu = "Collapsed";
                        break;
                    default:
                        IsVisiblePaymentMenu = "Collapsed";
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), "PaymentTypeSelectedExecute", ex.ToString(),"");
            }
        }

        /// <summary>
        /// Records a quantity change on a bonged line as a delta entry in listBongChangeProduct.
        /// The entry is a clone whose BongQuantity keeps the quantity at the time of the first
        /// change, and whose Quantity holds the difference from it. Call it before tile.Quantity is
        /// updated, because the unchanged check and the first BongQuantity both read the current
        /// quantity.
        /// </summary>
        public static void SetBongQty(ref List<TilesVM> listBongChangeProduct, ref TilesVM tile, decimal newQty)
        {
            try
            {
                if (!tile.IsBonged)
                {
                    return;
                }

                var originalProduct = tile;

                if (newQty == tile.Quantity) // Don't need to change bonged product qty
                {
                    return;
                }

                //Check if product originaly was bonged before

                if (originalProduct.RowNumberUuid == Guid.Empty)
                {
                    // A row id is assigned before cloning so the clone shares it and later changes
                    // to the same line find this entry.
                    originalProduct.RowNumberUuid = Guid.NewGuid();
                }

                var findProduct =
                    listBongChangeProduct.FirstOrDefault(m => m.RowNumberUuid == originalProduct.RowNumberUuid);
                // On the first change, the current quantity is frozen as BongQuantity. Later calls
                // reuse that entry, so each delta is measured against the original quantity rather
                // than the previous change.
                if (findProduct == null || !findProduct.BongQuantity.HasValue)
                {
                    findProduct = (TilesVM)tile.Clone();
                    findProduct.BongQuantity = tile.Quantity;
                    listBongChangeProduct.Add(findProduct);
                }

                // Example: bonged 2, new 5 gives a delta of 3, and new 1 gives -1.
                if ((newQty > 0) && (findProduct.BongQuantity.Value > 0)) //Prev 2 but not solo
                {
                    findProduct.IsBonged = false;
                    findProduct.Quantity = newQty - findProduct.BongQuantity.Value;
                }
                else if ((newQty <= 0) && (findProduct.BongQuantity.Value > 0)) //Prev 2 and double minus
                {
                    findProduct.IsBonged = false;
                    findProduct.Quantity = -1 * findProduct.BongQuantity.Value;
                }
                else if ((newQty > 0) && (findProduct.BongQuantity.Value <= 0)) //Prev 1 and solo
                {
                    findProduct.IsBonged = false;
                    findProduct.Quantity = (newQty + (findProduct.BongQuantity.Value * -1));
                }
                else if ((newQty < 0)
                       && (findProduct.BongQuantity.Value <= 0)) //Prev 1 but not double minus
                {
                    findProduct.IsBonged = false;
                    findProduct.Quantity = newQty - findProduct.BongQuantity.Value;
                }

                // A zero delta means the line is back to its bonged quantity, so the entry is
                // dropped and the tile stays marked as bonged.
                if (findProduct.Quantity == 0)
                {
                    listBongChangeProduct.Remove(findProduct);
                    tile.IsBonged = true;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), "SetBongQty",ex.ToString(),"");
            }
        }



        #region Waste RelayCommands

        public ICommand ShowWasteDialogCommand { get; set; }

        /// <summary>
        /// Checks run in this order: lines on a table under board management are refused, a product
        /// with connected products needs confirmation unless it is defective, and combo or
        /// connected products are refused. Only then does the waste dialog open.
        /// </summary>
        private void ShowWasteDialogCommandExecute(object sender)
        {
            try
            {
                string wasteStopMessagge = string.Empty;
                //board management module dont allow to waste
                if (ModulesHandler.IsActiveBoardManagement && SelectedBasketsViewModel.SelectedBasket.CartTableObject != null)
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("DeclineWasteOnBoards", "You can't waste products from table."), true).ShowDialog();
                    return;
                }

                //if product has connected onces , we must indicate it with message + possibility to stop waste operation
                if (_staticTilesVM.HasConnectedProducts && !_staticTilesVM.IsProductDefective)
                {
                    var response = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("wasteFormTitle", "Waste Product")
                      , _langDataVM.GetLangDictValue("msgConfirmWasteConnectedHas",
                          "This Product has connected product. Are you sure you want to make this product as waste?")
                      , _langDataVM.GetLangDictValue("lblYes", "Yes"), _langDataVM.GetLangDictValue("lblNo", "No")).ShowDialog();
                    // Only an explicit No stops here. A null result, with the dialog closed
                    // without an answer, goes on.
                    if (response == false)
                    {
                        return;
                    }
                }

                if (_staticTilesVM.IsCombo)
                {
                    wasteStopMessagge = _langDataVM.GetLangDictValue("msgWasteComboNotSuppertedMsg",
                       "You can not add combo product for waste.");
                }
                else if (_staticTilesVM.IsConnectedProducts)
                {
                    wasteStopMessagge = _langDataVM.GetLangDictValue("msgWasteConnectedIsNotSuppertedMsg",
                           "You can not add this product for waste, beacause it is connected product.");
                }

                if (!string.IsNullOrWhiteSpace(wasteStopMessagge))
                {
                    var prodAddingNotSupportedMessage = new UcAlertMessageBox(wasteStopMessagge, false);
                    prodAddingNotSupportedMessage.ShowDialog();
                    return;
                }

                // WasteData is created on first use so the typed quantity can be stored. A null
                // TxtQuantity would throw on Trim, which is logged below.
                if (_staticTilesVM.WasteData == null)
                {
                    _staticTilesVM.WasteData = new WasteVM();
                }
                _staticTilesVM.WasteData.WasteTempQuantity = TxtQuantity.Trim();

                var viewmodel = new ViewModelLocator();
                // The tile is handed to the waste view model through the locator before the view
                // is opened.
                viewmodel.WasteViewModel.SelectedTile = _staticTilesVM;

                var window = new WasteView();
                var result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // After a confirmed dialog, only defective products change the edited line:
                    // the waste type value "Svinn" deletes it and "Defekt" commits the edit. Other
                    // types leave the line as it is.
                    if (_staticTilesVM.IsProductDefective && _staticTilesVM.WasteData.WasteTypeDBValue.Equals("Svinn"))
                    {
                        DeleteEditProductCommandExecute();
                    }
                    else if (_staticTilesVM.IsProductDefective && _staticTilesVM.WasteData.WasteTypeDBValue.Equals("Defekt"))
                    {
                        OkEditProductCommandExecute();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), "ShowWasteDialogCommandExecute",ex.ToString(),"");
            }
        }
        #endregion

        #region Products Condiment Relay Commands

        public ICommand ShowCondimentDialogCommand { get; set; }

        private void ShowCondimentDialogCommandExecute(object sender)
        {
            // The dialog works on the tile itself. Condiment lines for it are added to the cart
            // afterwards, and only if none are already there.
            ShowCondimentDialog(_staticTilesVM);

            if (PosHandler.IsProductCondiment)
            {
                // Guarantees a list for the helpers below even when the dialog added no
                // condiments.
                _staticTilesVM.ProductCondiments ??= new List<ProductCondimentModel>();
                if (!IsCondimentsForProductAlreadyInCart(_staticTilesVM, SelectedBasketsViewModel.SelectedBasket.ListTileProduct))
                {
                    AddCondimentsForTile(_staticTilesVM);
                    UpdateTileCondimentsQuantity(_staticTilesVM);
                    SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
                }
            }
        }

        private void ShowCondimentDialog(TilesVM tile = null)
        {
            try
            {
                // In condiment mode the dialog is skipped when the product has no condiments. A
                // null tile falls back to the current product's id, but the view still receives
                // null.
                if (PosHandler.IsProductCondiment)
                {
                    var productCondimentDbHelper = new ProductCondimentDBHelper();
                    var productCondimentList = productCondimentDbHelper.GetProductCondiment(tile?.ProductId ?? _staticTilesVM.ProductId);
                    if (productCondimentList == null || productCondimentList.Count == 0)
                    {
                        return;
                    }
                }

                var condimentListView = new CondimentListView(tile);
                condimentListView.ShowDialog();

                if (tile != null)
                {
                    CommentsText = tile.ProductComment;
                    // Cart lines that belong to this tile are matched through
                    // CondimentParentCartIndexGuid, the parent line's CartIndexGuid.
                    var condiments = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(x => x.IsCondiment && x.CondimentParentCartIndexGuid == tile.CartIndexGuid).ToList();
                    if (condiments.Count > 0)
                    {
                        if (condiments.Any(x => x.ProductDiscountPercentage > 0))
                        {
                            foreach (var condiment in tile.ProductCondiments)
                            {
                                // Discounts are copied back by name. The first cart line with that
                                // name wins, and a condiment with no matching line gets 0.
                                var condimentTile = condiments.FirstOrDefault(x => x.ProductName == condiment.CondimentName);
                                condiment.DiscountPercent = condimentTile?.ProductDiscountPercentage ?? 0;
                            }
                        }
                    }

                    if (condiments.Count > 0)
                    {
                        // Removes cart condiment lines whose CartIndexGuid no longer appears as a
                        // tileAssosiationGuid on the tile, meaning they were deselected in the
                        // dialog. ToList lets RemoveTile change the basket while this loop runs.
                        condiments.Where(x => !tile.ProductCondiments.Any(y => x.CartIndexGuid == y.tileAssosiationGuid)).ToList().ForEach(x => SelectedBasketsViewModel.RemoveTile(x));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), "ShowCondimentDialog", ex.ToString(), "");
            }
        }

        #endregion

        public void SetFocusOnTxtSearch()
        {
            _txtSearch.Focus();
        }

        public ICommand BtnDivideCommand { set; get; }

        /// <summary>
        /// Alias for GroupDefaultFontSize. Reads and writes go straight to it.
        /// </summary>
        public double GroupFont
        {
            get => GroupDefaultFontSize;
            set => GroupDefaultFontSize = value;
        }

        private void BtnDivideCommandExecute(object sender)
        {
            // The counter is raised before the quantity command runs, so that command sees the
            // updated count.
            CountDividedProduct++;
            MinusProductQuantityCommandExecute();
        }

        public void SwitchMultipaymantPanelVisibilityCommandExecute()
        {
            // Any value other than Visible, including Collapsed, makes the panel Visible. A
            // visible panel becomes Hidden.
            IsMultipaymentPanelVisibility = IsMultipaymentPanelVisibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        public void LabelPrintingCommandExecute()
        {
            // Printing needs a configured label printer. Without one, an error box is shown and
            // nothing is printed.
            if (string.IsNullOrEmpty(PosHandler.LabelPrinter))
            {
                var info = new UcErrorMessageBox(_langDataVM.GetLangDictValue("SelectPrinterForLabels", "Select printer for labels print"), true);
                info.ShowDialog();
                return;
            }

            var tmpLabel = new GTIN13Label();

            var prodDesc = _salesOrderModel.GetProductDescription(_staticTilesVM.ProductId);

            tmpLabel.FillLabelProperties(_staticTilesVM, prodDesc);
            tmpLabel.PrintLabel();
        }

        #region Private helpers
        /// <summary>
        /// A gift card is a one-unit line whose price is the card value both with and without VAT,
        /// with every VAT multiplier at 1.0, so no tax is added. Example: a value of 250 gives the
        /// label "1 * 250.00" under an English culture and a total of 250.
        /// </summary>
        private TilesVM CreateGiftCardTile(decimal giftCardValue)
        {
            var giftCardTile = new TilesVM
            {
                Quantity = 1.0m,
                IsGiftCard = true,
                IsGiftCardGlobal = GiftCardIsGlobal,
                ProductName = _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD"),
                CartProductQuantityPriceLabel = Convert.ToString(1) + " * " + giftCardValue.ToString("N", CultureInfo.CurrentCulture),
                CartTotalProductPriceInclVat = 1.0m * giftCardValue,
                CartTotalProductPriceExclVat = 1.0m * giftCardValue,
                ProductPriceExclVat = giftCardValue,
                ProductPriceInclVat = giftCardValue,
                BillUnitProductPriceInclVat = giftCardValue,
                BillUnitProductPriceExclVat = giftCardValue,
                ProductTakeAwayPriceExclVat = giftCardValue,
                ProductTakeAwayPriceInclVat = giftCardValue,
                BillProductVatRateMultiplier = 1.0d,
                ProductTakeAwayVatRateMultiplier = 1.0d,
                ProductVatRateMultiplier = 1.0d
            };

            // The line number is computed against the selected basket's current lines, so it
            // depends on which basket is selected when this runs.
            giftCardTile.LineNumber = TileHelper.GetNextLineNumber(giftCardTile, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
            return giftCardTile;
        }

        private PaymentVM CreatePayment(string paymentType, int paymentTypeId, decimal amount, decimal paidAmount, string fallbackValue = "")
        {
            return new PaymentVM
            {
                PaymentType = _langDataVM.GetLangDictValue(paymentType, fallbackValue),
                PaymentTypeId = paymentTypeId,
                Amount = amount,
                PaidAmount = paidAmount
            };
        }

        /// <summary>
        /// Reflection looks up a property with exactly this name and return type. A name or type
        /// mismatch makes GetProperty return null, and the resulting NullReferenceException
        /// surfaces when the sort runs.
        /// </summary>
        private Func<TObject, TKey> BuildKeySelector<TObject, TKey>(string propertyName)
            => prop => (TKey)typeof(TObject).GetProperty(propertyName, typeof(TKey)).GetValue(prop, null);

        /// <summary>
        /// Price and stock are sorted as decimal, so those properties must be decimal for the
        /// lookup to succeed. Unknown modes sort by name but keep their own mode for the state
        /// cycle.
        /// </summary>
        private void SortSearchResultsCommandExecute(EnumSearchModes mode)
        {
            switch (mode)
            {
                case EnumSearchModes.ByNumber:
                    ReorderSearchedElementsByProperty<string>(mode, nameof(TilesVM.ProductNumber));
                    break;
                case EnumSearchModes.ByName:
                    ReorderSearchedElementsByProperty<string>(mode, nameof(TilesVM.ProductName));
                    break;
                case EnumSearchModes.ByPrice:
                    ReorderSearchedElementsByProperty<decimal>(mode, nameof(TilesVM.ProductPriceInclVat));
                    break;
                case EnumSearchModes.ByStock:
                    ReorderSearchedElementsByProperty<decimal>(mode, nameof(TilesVM.Stock));
                    break;
                default:
                    ReorderSearchedElementsByProperty<string>(mode, nameof(TilesVM.ProductName));
                    break;
            }
        }

        /// <summary>
        /// Each repeat of the same mode steps through a cycle. Most modes go null to ascending,
        /// true to descending, false to name order and back to null. Example with ByPrice: first
        /// click ascending, second descending, third by name, fourth ascending again. ByName
        /// alternates between descending and ascending. Choosing a different mode restarts the
        /// cycle.
        /// </summary>
        private void ReorderSearchedElementsByProperty<TEntity>(EnumSearchModes mode, string propertyName)
        {
            if (mode != _lastSelectedSearchMode)
            {
                _isSortingProductsByAscending = null;
            }

            var lambda = BuildKeySelector<TilesVM, TEntity>(propertyName);

            if (_isSortingProductsByAscending == null && mode != EnumSearchModes.ByName)
            {
                // Each reorder builds a new collection instead of sorting in place.
                GetSearchProducts = new ObservableCollection<TilesVM>(GetSearchProducts.OrderBy(lambda));
                _isSortingProductsByAscending = true;
            }
            else if (_isSortingProductsByAscending == null && mode == EnumSearchModes.ByName)
            {
                GetSearchProducts = new ObservableCollection<TilesVM>(GetSearchProducts.OrderByDescending(lambda));
                _isSortingProductsByAscending = true;
            }
            else if (_isSortingProductsByAscending == true && mode != EnumSearchModes.ByName)
            {
                GetSearchProducts = new ObservableCollection<TilesVM>(GetSearchProducts.OrderByDescending(lambda));
                _isSortingProductsByAscending = false;
            }
            else if (_isSortingProductsByAscending == true && mode == EnumSearchModes.ByName)
            {
                GetSearchProducts = new ObservableCollection<TilesVM>(GetSearchProducts.OrderBy(lambda));
                _isSortingProductsByAscending = null;
            }
            else if (_isSortingProductsByAscending == false && mode != EnumSearchModes.ByName)
            {
                GetSearchProducts = new ObservableCollection<TilesVM>(GetSearchProducts.OrderBy(x => x.ProductName));
                _isSortingProductsByAscending = null;
            }

            _lastSelectedSearchMode = mode;
        }
        #endregion

    }
}
