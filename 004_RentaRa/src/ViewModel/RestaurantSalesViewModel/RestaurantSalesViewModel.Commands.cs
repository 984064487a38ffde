/*
 * Steps the quantity field, parks or holds the current restaurant basket, sends backoffice orders,
 * and turns an image into a one-bit raster string for a printer. The quantity commands parse
 * TxtQuantity to decimal, step it, and write it back as text. On the ±1 and ±5 steps they skip
 * zero, and for weighed products they format with the current culture's "N" pattern. Parking at a
 * table and putting on hold first reject baskets that cannot be parked. They then hand the basket
 * to the board or hold-order model and, on success, wipe the shared sale state (payment lists,
 * gift-card and credit-note totals, customer, table, visibility flags) so the next sale starts
 * empty. The table, hold and order-handling commands catch and log exceptions instead of letting
 * them reach the view.
 */
using Adyen;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;

using RentaRa.BoardManagement;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Common.Vim;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Services;
using RentaRa.ViewModel.Basket;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region "-- Commands --"


        /// <summary>
        /// Lowers the quantity by five, except that exactly 5 goes to 1 instead of 0. Any other
        /// value of 1 or more, and any value of 0 or less, drops by five (7 → 2, 3 → -2, 0 → -5). A
        /// value strictly between 0 and 1 changes only when the product is weighed. Weighed
        /// products are written with the culture's "N" format, others with plain decimal ToString.
        /// </summary>
        private void MinusFiveProductQuantityCommandExecute()
        {
            // Kept so the gift-card check below can put the previous text back.
            string lastValue = TxtQuantity;
            if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) == Convert.ToDecimal(5))
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(4)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(4)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) >= decimal.One)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(5)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(5)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) <= decimal.Zero)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(5)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(5)).ToString();
            else if (_staticTilesVM.RequireWeight)
                TxtQuantity = (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(5)).ToString("N", CultureInfo.CurrentCulture);
            // Runs after the step. A product whose name equals the localized gift-card label may
            // not reach zero or below, so the error is shown and the old quantity restored; for
            // example 5 → 1 is kept but 3 → -2 is reverted.
            if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) <= decimal.Zero && _staticTilesVM.ProductName == _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD"))
            {
                UcErrorMessageBox err = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgInvalidGiftCardQuantity", "Negative or zero quantity is not allowed for gift card."), true);
                err.ShowDialog();
                TxtQuantity = lastValue;
                return;
            }
        }

        /// <summary>
        /// Mirror of the minus-five step: exactly -5 goes to -1 instead of 0. Other values of 1 or
        /// more, or 0 or less, rise by five (-3 → 2, 0 → 5). A fraction between 0 and 1 moves only
        /// for weighed products. This path has no gift-card check.
        /// </summary>
        private void PlusFiveProductQuantityCommandExecute()
        {
            if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) == Convert.ToDecimal(-5))
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(4)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(4)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) >= decimal.One)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(5)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(5)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) <= decimal.Zero)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(5)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(5)).ToString();
            else if (_staticTilesVM.RequireWeight)
                TxtQuantity = (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(5)).ToString("N", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Steps down by one while skipping zero: values above 1 lose one (4 → 3), and exactly 1
        /// becomes -1 by subtracting two. Values of 0 or less keep falling (0 → -1, -2 → -3). A
        /// fraction between 0 and 1 changes only for weighed products (0.5 → -0.5).
        /// </summary>
        private void MinusProductQuantityCommandExecute()
        {
            string lastValue = TxtQuantity;
            if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) > Convert.ToDecimal(1))
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(1)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(1)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) == Convert.ToDecimal(1))
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(2)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(2)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) <= decimal.Zero)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(1)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(1)).ToString();
            else if (_staticTilesVM.RequireWeight)
                TxtQuantity = (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) - Convert.ToDecimal(1)).ToString("N", CultureInfo.CurrentCulture);
            // A gift card going from 1 to -1 lands here and is put back to 1.
            if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) <= decimal.Zero && _staticTilesVM.ProductName == _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD"))
            {
                UcErrorMessageBox err = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgInvalidGiftCardQuantity", "Negative or zero quantity is not allowed for gift card."), true);
                err.ShowDialog();
                TxtQuantity = lastValue;
                return;
            }
        }

        /// <summary>
        /// Steps up by one while skipping zero. The order of checks matters: -1 must be caught
        /// before the general 0-or-less branch so it becomes 1 by adding two, not 0. Other values
        /// step by one (3 → 4, -3 → -2, 0 → 1), and fractions between 0 and 1 move only for weighed
        /// products.
        /// </summary>
        private void PlusProductQuantityCommandExecute()
        {
            if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) >= decimal.One)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(1)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(1)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) == Convert.ToDecimal(-1))
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(2)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(2)).ToString();
            else if (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) <= decimal.Zero)
                TxtQuantity = _staticTilesVM.RequireWeight ? (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(1)).ToString("N", CultureInfo.CurrentCulture) : (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(1)).ToString();
            else if (_staticTilesVM.RequireWeight)
                TxtQuantity = (RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity) + Convert.ToDecimal(1)).ToString("N", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Closing the discount panel returns to the product edit grid.
        /// </summary>
        private void CloseDiscountCommandExecute()
        {
            VisibleGridEditProduct();
        }

        /// <summary>
        /// Closing the price-change panel also returns to the product edit grid.
        /// </summary>
        private void CloseChangePriceCommandExecute()
        {
            VisibleGridEditProduct();
        }


        /// <summary>
        /// Builds a text header "GW{top},{left},{bytes per row},{rows}," followed by the packed row
        /// bytes of a one-bit image. Each row is rounded up to whole bytes, so a 100-pixel-wide
        /// image gives 13 bytes per row covering 104 pixels.
        /// </summary>
        private static string SendImageToPrinter(int top, int left, Bitmap bitmap)
        {
            using (MemoryStream msForBitmap = new MemoryStream())
            {
                using (BinaryWriter bwForBitmap = new BinaryWriter(msForBitmap, Encoding.ASCII))
                {
                    // Bytes per row; Math.Ceiling counts a partial final byte, e.g. 9 pixels → 2
                    // bytes.
                    var nElementCount = (int)Math.Ceiling((double)bitmap.Width / 8);
                    bwForBitmap.Write(Encoding.ASCII.GetBytes(string.Format("GW{0},{1},{2},{3},", top, left, nElementCount, bitmap.Height)));
                    // Padded width in pixels, always a multiple of eight and never less than the
                    // bitmap width.
                    var width = nElementCount * 8;
                    for (var height = 0; height < bitmap.Height; height++)
                    {
                        // sWidth is advanced inside the inner loop, eight pixels per output byte.
                        for (var sWidth = 0; sWidth < width; /* +8 at for internal */)
                        {
                            var wSum = (byte)0;
                            for (var w = 0; w < 8; w++)
                            {
                                // Padding columns past the real width keep the starting bit value
                                // 1.
                                var isBlack = 1;
                                if (sWidth < bitmap.Width)
                                {
                                    var pixelColor = bitmap.GetPixel(sWidth, height);
                                    // Luminance from weighted RGB (0.3, 0.59, 0.11), with alpha
                                    // ignored. Pure white gives 255 and sets the bit; pure black
                                    // gives 0 and clears it. A pixel sets the bit only when the
                                    // value is above 127.
                                    double num = ((int)pixelColor.R * 0.3) + ((int)pixelColor.G * 0.59) + ((int)pixelColor.B * 0.11);
                                    isBlack = (int)num > 127 ? 1 : 0;
                                }
                                // The leftmost pixel goes into the highest bit (w = 0 → bit 7), so
                                // pixel bits 1,0,0,0,0,0,0,1 pack to 0x81.
                                wSum = (byte)(wSum | (isBlack << (7 - w)));
                                sWidth++;
                            }
                            bwForBitmap.Write(wSum);
                        }
                    }
                    // BinaryWriter.Write(string) writes a length prefix before the text, so this
                    // appends the byte 1 and then the newline byte.
                    bwForBitmap.Write("\n");
                    bwForBitmap.Flush();
                    msForBitmap.Position = 0;
                    // Code page 1252 is a single-byte encoding, so each written byte becomes one
                    // character. The caller receives header and raster as one string.
                    return Encoding.GetEncoding(1252).GetString(msForBitmap.ToArray());
                }
            }
        }

        /// <summary>
        /// Loads the image file at source and passes it to the bitmap overload.
        /// </summary>
        public static string SendImageToPrinter(int top, int left, string source, float angle)
        {
            var bitmap = (Bitmap)Image.FromFile(source);
            return SendImageToPrinter(top, left, bitmap);
        }

        /// <summary>
        /// Image.FromFile throws when the path is missing or the file is not an image, and nothing
        /// in these overloads catches it.
        /// </summary>
        public static string SendImageToPrinter(int top, int left, string source)
        {
            var bitmap = (Bitmap)Image.FromFile(source);
            return SendImageToPrinter(top, left, bitmap);
        }



        /// <summary>
        /// Parks the current basket on its attached table, or opens the board view to choose one
        /// when no table is attached.
        /// </summary>
        private void PlaceAtTableCommandExecute()
        {
            try
            {
                // Three guards run first, each showing a message and leaving the basket untouched:
                // gift cards in the basket, a backoffice order carrying a handling number, and
                // prefill vouchers. The last two apply only when their modules are active.
                if (SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Any(TileProduct => TileProduct.IsGiftCard))
                {
                    UcAlertMessageBox uc = new UcAlertMessageBox(_langDataVM.GetLangDictValue("GiftcardOnTableErrorMessage", "You can't add giftcards to tables."), true, "");
                    uc.ShowDialog();
                    return;
                }
                if (ModulesHandler.IsActiveOrderAndHandling && !String.IsNullOrWhiteSpace(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
                {
                    UcAlertMessageBox uc = new UcAlertMessageBox(_langDataVM.GetLangDictValue("BackofficeOrderCanNotParkOnTable", "Backoffice order cannot park on table."), true, "");
                    uc.ShowDialog();
                    return;
                }
                if (ModulesHandler.IsActiveCustomerVoucher && SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers)
                {
                    UcAlertMessageBox uc = new UcAlertMessageBox(_langDataVM.GetLangDictValue("PrefillVoucherOrderCanNotParkOnTable", "Prefill voucher order cannot park on table."), true, "");
                    uc.ShowDialog();
                    return;
                }

                // Runs before either table branch is chosen, so it also happens when the board
                // view is opened.
                StopTimerClearCart();
                // The wait cursor is hidden straight after being shown, so it is not up during the
                // save below.
                PTWindowStack.ShowWaitCursor();

                PTWindowStack.HideWaitCursor();
                // A table counts as attached only with a positive TableId; otherwise control goes
                // to the board view.
                if (SelectedBasketsViewModel.SelectedBasket.CartTableObject != null && SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId > 0)
                {
                    // Saving requires the table's board option to have a value. Because HasValue
                    // is joined with AND, a non-empty basket alone is not enough. When the test
                    // fails nothing further happens and the basket stays as it is.
                    if (((SelectedBasketsViewModel?.IsBasketIsNotEmpty ?? false) || SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption != null) && SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption.HasValue)
                    {
                        // Board changes are saved before the journal entry and before the basket
                        // is reset, since they read the selected basket.
                        locator.BoardManagementViewModel.SaveBoardChanges(SelectedBasketsViewModel.SelectedBasket);

                        // The journal line records the table id, table number and parked order
                        // uuid, read from the table object before DropTableObject clears it below.
                        RentaRa.Common.ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalSOHOrderParkedToTable.ToString(), "Order is parked to table.")
                            + " " + _langDataVM.GetLangDictValue("RoomId", "Room Id") + ", " + _langDataVM.GetLangDictValue("TableId", "Table Id") + ": " + SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId + ", " + _langDataVM.GetLangDictValue("TableNumber", "Table Number") + ": " + SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableNumber
                            + ", " + _langDataVM.GetLangDictValue("ParkedOrderUuid", "Parked Order Uuid") + ": " + SelectedBasketsViewModel.SelectedBasket.CartTableObject.ParkedOrderUuid
                            , UserInfoDTO.SellerId);
                        // From here the sale state is cleared for the next customer much as after
                        // a hold order. This path resets the basket with Reset and restores the
                        // discount label, but does not message the customer search or refresh the
                        // order totals.
                        RemarksText = string.Empty;
                        OrderReference = string.Empty;
                        ReturnPaymentDescription = string.Empty;
                        SelectedBasketsViewModel.SelectedBasket.Reset();
                        OnSelectedBasketChanged();
                        _listPayment.Clear();
                        _listGiftCards.Clear();
                        _listCreditNotes.Clear();
                        _listSearchProducts.Clear();
                        _listTempNumbers.Clear();
                        TipsAmount = 0;
                        TxtAmount = 0;
                        SearchOverheadStart = 0;
                        SearchOverheadEnd = 0;
                        ManageNavigationButtons(null);
                        ManageSearchNavigationButtons();
                        UpdateRestaurantVisuals(false, false, false, false);
                        ClearPaidSummaryDetails();
                        SelectedBasketsViewModel.DropCurrentCustomer();
                        SelectedBasketsViewModel.SelectedBasket.DropTableObject();
                        SelectedBasketsViewModel.SelectedBasket.DropOrderOnHoldReferenceNumber();
                        StringHoldOrderUuid = string.Empty;
                        PlaceTableButtonSource = _placeTableButtonGray;
                        IsRemoveCustomerVisible = Visibility.Collapsed;
                        IsAddCustomerVisible = Visibility.Visible;
                        GiftCardPaidAmount = 0;
                        GiftCardRestAmount = 0;
                        GiftCardOrderUuid = default;
                        UsedGiftCardNumber = string.Empty;
                        CreditNotePaidAmount = 0;
                        CreditNoteRestAmount = 0;
                        UsedCreditNoteNumber = string.Empty;
                        IsGiveCash = false;
                        RoundOffVisibility = "Collapsed";
                        // Puts the cart discount caption back to the localized label.
                        SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");
                        IsVisibleLabelFolderTitle = "Hidden";
                        IsVisibleFolderBackButton = "Hidden";
                        _bankAxept.Clear();
                        lastCardData = null;
                        VisibleGridTiles();
                        // The customer display gets its default logo only when enabled, while the
                        // secondary screen is always asked for the default logo.
                        if (PosHandler.UseCustomerDisplay)
                            CustomerDisplayHandler.SetDefaultLogo(false);
                        CoreHelper.OpenSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo, null, "", "");
                    }
                }
                else
                {
                    // No table attached: the board management view opens so one can be chosen, and
                    // the sales view is hidden meanwhile.
                    ViewBoardManagementCommandExecute();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; if one occurs partway through the reset, the
                // remaining fields keep their old values.
                RentaRa.Common.AppLog.Error("RestaurantSalesViewModel", "PlaceAtTableCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Swaps windows through the window stack, hiding the sales view rather than closing it.
        /// </summary>
        private void ViewBoardManagementCommandExecute()
        {
            PTWindowStack.OpenAnotherWindowAndHideOld(new BoardManagementView(), _restaurantSalesView);
        }

        /// <summary>
        /// Saves the non-empty basket as a hold order. It updates the existing one when
        /// StringHoldOrderUuid is set and otherwise asks for a new reference.
        /// </summary>
        private void PlaceOnHoldCommandExecute()
        {
            try
            {
                // Filled by HoldOrder through ref and used in the journal text for a new hold
                // order.
                Guid bookingOrderUuid = Guid.Empty;
                if (ModulesHandler.IsActiveOrderAndHandling && !String.IsNullOrWhiteSpace(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
                {
                    UcAlertMessageBox uc = new UcAlertMessageBox(_langDataVM.GetLangDictValue("BackofficeOrderCanNotPutOnHold", "Backoffice order cannot put on hold."), true, "");
                    uc.ShowDialog();
                    return;
                }
                if (ModulesHandler.IsActiveCustomerVoucher && SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers)
                {
                    UcAlertMessageBox uc = new UcAlertMessageBox(_langDataVM.GetLangDictValue("PrefillVoucherOrderCanNotPutOnHold", "Prefill voucher order cannot put on hold."), true, "");
                    uc.ShowDialog();
                    return;
                }
                // An empty basket, or a null basket view model, makes the command do nothing after
                // the guards.
                if (SelectedBasketsViewModel?.IsBasketIsNotEmpty ?? false)
                {
                    UpdateRestaurantVisuals(false, false, false, true);
                    string tempOrderPossibleUuid = string.Empty;
                    // The basket came from an existing hold order, so it is saved again under the
                    // same uuid without prompting.
                    if (!String.IsNullOrWhiteSpace(StringHoldOrderUuid))
                    {
                        // This journal pair is written before the save, and the same pair is
                        // written again below only when the save succeeds.
                        RentaRa.Common.ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalHoldOrderUpdated.ToString(), "Hold order updated with reference:") + " " + StringHoldOrderUuid, UserInfoDTO.SellerId);
                        RentaRa.Common.ApplicationVariables.ObjJournalModel.JournalProductsOperationEventsInsertion("Hold orders", "Inserted to", UserInfoDTO.SellerId, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                        tempOrderPossibleUuid = StringHoldOrderUuid;

                        // The customer uuid is passed only when set; a default Guid becomes null.
                        // This update call passes true where the new-order calls below pass false.
                        if (_holdOrdersModel.HoldOrder(tempOrderPossibleUuid, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, ref bookingOrderUuid, SelectedBasketsViewModel.SelectedBasket.ListComboProduct,
                            SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode,
                            SelectedBasketsViewModel.SelectedBasket.CustomerUuid != default ? (Guid?)SelectedBasketsViewModel.SelectedBasket.CustomerUuid : null, true, false))
                        {
                            RentaRa.Common.ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalHoldOrderUpdated.ToString(), "Hold order updated with reference:") + " " + StringHoldOrderUuid, UserInfoDTO.SellerId);
                            RentaRa.Common.ApplicationVariables.ObjJournalModel.JournalProductsOperationEventsInsertion("Hold orders", "Inserted to", UserInfoDTO.SellerId, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                            HoldOrderSuccessClearCart();
                        }
                    }
                    else
                    {

                        // Prompts for the reference that becomes the key of the new hold order.
                        UcInputBox uc = new UcInputBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("PleaseEnterOrderReference", "Please Enter Order Reference"), string.Empty,
                            true, _langDataVM.GetLangDictValue("Ok", "OK"), 999, false, true, ValidationType.None);
                        bool? status = uc.ShowDialog();
                        // Continues only when the dialog returns true, its OkText is "skip" and
                        // the trimmed answer is not blank. Any other outcome leaves the basket
                        // unchanged.
                        if (status == true && uc.OkText == "skip" && !string.IsNullOrWhiteSpace(uc.Answer.Trim()))
                        {
                            tempOrderPossibleUuid = uc.Answer.Trim();
                            // Both branches call HoldOrder with the same arguments except the
                            // customer: the basket's customer uuid when set, null otherwise.
                            if (SelectedBasketsViewModel.SelectedBasket.CustomerUuid != default ? _holdOrdersModel.HoldOrder(tempOrderPossibleUuid, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, ref bookingOrderUuid, SelectedBasketsViewModel.SelectedBasket.ListComboProduct,
                            SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, false, false)
                              : _holdOrdersModel.HoldOrder(tempOrderPossibleUuid, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, ref bookingOrderUuid, SelectedBasketsViewModel.SelectedBasket.ListComboProduct,
                              SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, null, false, false))
                            {
                                // Logs the bookingOrderUuid returned through ref, not the typed
                                // reference.
                                RentaRa.Common.ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalHoldOrderPlaced.ToString(), "Hold order placed with reference:") + " " + bookingOrderUuid, UserInfoDTO.SellerId);
                                RentaRa.Common.ApplicationVariables.ObjJournalModel.JournalProductsOperationEventsInsertion("Hold orders", "Inserted to", UserInfoDTO.SellerId, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                                HoldOrderSuccessClearCart();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                RentaRa.Common.AppLog.Error("RestaurantSalesViewModel", "PlaceOnHoldCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Clears all per-sale state once a basket has been stored as a hold order; in this code it
        /// is called after HoldOrder reports success.
        /// </summary>
        private void HoldOrderSuccessClearCart()
        {
            try
            {
                RemarksText = string.Empty;
                OrderReference = string.Empty;
                ReturnPaymentDescription = string.Empty;

                _listPayment.Clear();
                _listGiftCards.Clear();
                _listCreditNotes.Clear();
                _listSearchProducts.Clear();
                _listTempNumbers.Clear();
                TipsAmount = 0;
                TxtAmount = 0;
                SearchOverheadStart = 0;
                SearchOverheadEnd = 0;
                ManageNavigationButtons(null);
                ManageSearchNavigationButtons();
                UpdateRestaurantVisuals(false, false, false, false);
                ClearPaidSummaryDetails();
                SelectedBasketsViewModel.DropCurrentCustomer();
                // Sends an empty CustomersVM under this token so the customer search view model
                // also receives an empty customer after the drop.
                Messenger.Default.Send(new CustomersVM(), "SearchCustomersViewModel_SetCustomer");
                SelectedBasketsViewModel.SelectedBasket.DropTableObject();
                SelectedBasketsViewModel.SelectedBasket.DropOrderOnHoldReferenceNumber();
                StringHoldOrderUuid = string.Empty;
                PlaceTableButtonSource = _placeTableButtonGray;
                IsRemoveCustomerVisible = Visibility.Collapsed;
                IsAddCustomerVisible = Visibility.Visible;
                GiftCardPaidAmount = 0;
                GiftCardRestAmount = 0;
                GiftCardOrderUuid = default;
                UsedGiftCardNumber = string.Empty;
                CreditNotePaidAmount = 0;
                CreditNoteRestAmount = 0;
                UsedCreditNoteNumber = string.Empty;
                IsGiveCash = false;
                // The basket is reset after its table and hold reference are dropped, and
                // OnSelectedBasketChanged then runs against the empty basket.
                SelectedBasketsViewModel.ResetCurrentBasket();
                OnSelectedBasketChanged();
                RoundOffVisibility = "Collapsed";
                IsVisibleLabelFolderTitle = "Hidden";
                IsVisibleFolderBackButton = "Hidden";
                _bankAxept.Clear();
                lastCardData = null;
                VisibleGridTiles();
                if (PosHandler.UseCustomerDisplay)
                    CustomerDisplayHandler.SetDefaultLogo(false);
                CoreHelper.OpenSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo, null, "", "");
                // Order totals are refreshed last, once the basket is already empty.
                RefreshTotalOrders();

            }
            catch (Exception ex)
            {

                // Logged and swallowed, so the cart may be left only partly cleared.
                RentaRa.Common.AppLog.Error("RestaurantSalesViewModel", "HoldOrderSuccessClearCart", ex.ToString(), "");
            }

        }

        /// <summary>
        /// Either sends the current backoffice order, opens the order list, or, in return mode,
        /// just leaves order-handling mode.
        /// </summary>
        private void OrderHandlingCommandExecute()
        {
            try
            {
                if (!SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode)
                {
                    // A non-empty basket with a handling number is a loaded backoffice order, so
                    // it is posted back and then the sale is cancelled.
                    if (SelectedBasketsViewModel.IsBasketIsNotEmpty && !String.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
                    {
                        OrderAndHandlingService orderAndHandlingService = new OrderAndHandlingService(ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
                        // The async call is waited on synchronously, blocking the calling thread
                        // until the service answers. If it throws, handling mode is not cleared
                        // and the catch also skips the refresh steps below.
                        orderAndHandlingService.SendOrderHandlingAsync(GenerateOrderToInsert()).GetAwaiter().GetResult();
                        SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(false, null);
                        CancelCommandExecute(true);
                    }
                    else if (CoreHelper.IsInternetAccessAvailable(true))
                    {
                        // Without a pending backoffice order, the order list opens as a modal
                        // dialog, but only when internet access is reported available.
                        OrderHandlerListView orderHandlerListView = new OrderHandlerListView();
                        orderHandlerListView.ShowDialog();
                    }
                    else
                    {
                        UcAlertMessageBox uc = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available.!"), true, "");
                        uc.ShowDialog();
                    }
                }
                else
                {
                    // In return mode, order handling is switched off without sending anything.
                    SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(false, null);
                }
                // The secondary screen gets mode 2 for a non-empty basket and 0 for an empty one.
                RefreshSecondaryScreen(SelectedBasketsViewModel.IsBasketIsNotEmpty ? 2 : 0);
                OnSelectedBasketChanged();
                // Focus goes back to the search box on every path that gets this far, including
                // after the modal list closes.
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {

                RentaRa.Common.AppLog.Error("RestaurantSalesViewModel", "OrderHandlingCommandExecute", ex.ToString(), "");
            }
        }
        #endregion

    }
}
