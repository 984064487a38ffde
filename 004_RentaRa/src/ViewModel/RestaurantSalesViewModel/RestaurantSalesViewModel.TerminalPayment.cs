/*
 * Drives the payment screen of the restaurant sales view: which payment buttons are shown and
 * enabled, keypad entry into the amount box, and the integrated card terminal flow.
 * TerminalPaymentCommandExecute checks the entered amount, subscribes the view model to
 * TerminalPaymentService events and starts a transaction with the connection object chosen by
 * terminal operator. The service's events then drive the screen: buttons are locked on start,
 * debug text and printouts are relayed, and a success records payments in _listPayment and moves
 * _leftToPay and _totalPaid. On finish the handlers are unsubscribed and the buttons unlocked.
 * _leftToPay, _totalPaid, _listPayment and _bankAxept are shared across these steps.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Common.Vim;
using RentaRa.Model.AdyenTerminal;
using RentaRa.Model.VM;
using RentaRa.Services;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;
using RentaRa.VippsIntegration.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Verifone.Vim.Api.DeviceRequests.Print;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
  public partial class RestaurantSalesViewModel : ViewModelBase
  {
    /// <summary>
    /// Each built-in payment button is shown only when its terminal or module is enabled and the
    /// basket's TotalPay is non-zero, so a zero total collapses every payment button, custom ones
    /// included.
    /// </summary>
    private void PaymentTypesVisibilitySetup()
    {
      if (PosHandler.IsIntegratedTerminal && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleIntegratedTerminalPayment = Visibility.Visible;
      }
      else
      {
        IsVisibleIntegratedTerminalPayment = Visibility.Collapsed;
      }
      if (PosHandler.IsManualTerminal && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleManualTerminalPayment = Visibility.Visible;
      }
      else
      {
        IsVisibleManualTerminalPayment = Visibility.Collapsed;
      }
      // Gift voucher, credit note and customer voucher buttons are also set by
      // ManageGiftCardsAndCreditNotes, which ignores TotalPay, so whichever of the two runs last
      // decides their visibility.
      if (ModulesHandler.IsActiveGiftVoucher && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleGCPaymentButton = Visibility.Visible;
      }
      else
      {
        IsVisibleGCPaymentButton = Visibility.Collapsed;
      }
      if (ModulesHandler.IsActiveCreditNote && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleCNPaymentButton = Visibility.Visible;
      }
      else
      {
        IsVisibleCNPaymentButton = Visibility.Collapsed;
      }
      if (ModulesHandler.IsActiveCustomerVoucher && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleCustomerVoucherPaymentButton = Visibility.Visible;
      }
      else
      {
        IsVisibleCustomerVoucherPaymentButton = Visibility.Collapsed;
      }
      if (ModulesHandler.IsActiveInvoice && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleInvoiceButton = Visibility.Visible;
      }
      else
      {
        IsVisibleInvoiceButton = Visibility.Collapsed;
      }
      // Vipps needs both the module and the POS-level switch.
      if (ModulesHandler.IsActiveVippsIntegrated && PosHandler.IsVippsIntegratedEnabled && SelectedBasketsViewModel.SelectedBasket.TotalPay != 0)
      {
        IsVisibleVippsPayment = Visibility.Visible;
      }
      else
      {
        IsVisibleVippsPayment = Visibility.Collapsed;
      }
      foreach (Button c in CustomPaymentButtonList)
      {
        c.Visibility = SelectedBasketsViewModel.SelectedBasket.TotalPay != 0 ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Visibility depends on the active modules alone, while the enabled state of gift card, credit
    /// note and customer voucher payment also requires ApplicationVariables.IsInternetAvailable.
    /// </summary>
    private void ManageGiftCardsAndCreditNotes()
    {
      try
      {
        if (ModulesHandler.IsActiveGiftVoucher)
        {
          IsVisibleGiftCardButton = Visibility.Visible;
          IsVisibleGCPaymentButton = Visibility.Visible;
        }
        else
        {
          IsVisibleGiftCardButton = Visibility.Collapsed;
          IsVisibleGCPaymentButton = Visibility.Collapsed;
        }
        if (ModulesHandler.IsActiveCreditNote)
        {
          IsVisibleCNPaymentButton = Visibility.Visible;
        }
        else
        {
          IsVisibleCNPaymentButton = Visibility.Collapsed;
        }
        if (ModulesHandler.IsActiveGiftVoucher && ApplicationVariables.IsInternetAvailable)
        {
          IsEnableGiftCardPayment = true;
        }
        else
        {
          IsEnableGiftCardPayment = false;
        }
        if (ModulesHandler.IsActiveCreditNote && ApplicationVariables.IsInternetAvailable)
        {
          IsEnableCreditNotePayment = true;
        }
        else
        {
          IsEnableCreditNotePayment = false;
        }
        if (ModulesHandler.IsActiveCustomerVoucher)
        {
          IsVisibleCustomerVoucherPaymentButton = Visibility.Visible;
        }
        else
        {
          IsVisibleCustomerVoucherPaymentButton = Visibility.Collapsed;
        }
        if (ModulesHandler.IsActiveCustomerVoucher && ApplicationVariables.IsInternetAvailable)
        {
          IsEnableCustomerVoucherPayment = true;
        }
        else
        {
          IsEnableCustomerVoucherPayment = false;
        }
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "ManageGiftCardsAndCreditNotes", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Called when a terminal transaction starts so no other payment, amount edit or customer
    /// change can happen mid-transaction; the terminal button itself is disabled too.
    /// </summary>
    private void LockNonTerminalButtons()
    {
      IsEnableCashPayment = false;
      IsEnableTerminalPayment = false;
      IsEnableCreditNotePayment = false;
      IsEnableGiftCardPayment = false;
      IsEnabledVippsPayments = false;
      IsEnableTxtAmount = false;
      IsEnableInvoicePayment = false;
      IsEnableCustomerVoucherPayment = false;
      IsEnableCustomerBox = false;
    }

    /// <summary>
    /// Reverses LockNonTerminalButtons once a transaction finishes, but only partly: the online
    /// payment types are re-enabled only when internet is available, so without it they stay
    /// disabled from the lock.
    /// </summary>
    private void UnlockNonTerminalButtons()
    {
      IsEnableCashPayment = true;
      IsEnabledVippsPayments = PosHandler.IsVippsIntegratedEnabled && ApplicationVariables.IsInternetAvailable;

      // The terminal button comes back only after a 3 second delay on a thread-pool task, which
      // blocks an immediate second start; the property is set from that background thread.
      Task.Run(async () =>
      {
        IsEnableTerminalPayment = false;
        await Task.Delay(3000);
        IsEnableTerminalPayment = true;
      });

      IsVisibleReturnProgressBar = "Collapsed";
      IsEnableTxtAmount = true;
      IsEnableInvoicePayment = true;
      IsEnableCustomerBox = true;
      if (ApplicationVariables.IsInternetAvailable)
      {
        IsEnableGiftCardPayment = true;
        IsEnableCreditNotePayment = true;
        IsEnableCustomerBox = true;
        // Customer voucher payment stays off when the basket already carries prefilled vouchers.
        IsEnableCustomerVoucherPayment = !SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers;
      }
    }

    /// <summary>
    /// Feeds on-screen keypad presses into _txtAmount by raising real TextInput events, so the
    /// box's own input handling and binding run as if typed. The box is focused first because the
    /// event goes to Keyboard.FocusedElement.
    /// </summary>
    private void NumberPadPaymentCommandExecute(string keyValue)
    {
      TextBox textBox = _txtAmount;
      if (!textBox.IsFocused)
      {
        textBox.Focus();
      }
      try
      {
        // The first key press after a value was set replaces it instead of appending;
        // _isModifiedValue then stays true until reset elsewhere.
        if (!_isModifiedValue)
        {
          textBox.Clear();
        }
        _isModifiedValue = true;
        if (keyValue.Trim().ToLower() == "c")
        {
          textBox.Clear();
        }
        else if (keyValue == DecimalSeparator)
        {
          // A second decimal separator is ignored; on an empty box a leading zero is added, so
          // pressing the separator yields "0" plus the separator.
          if (TxtAmountString.Contains(DecimalSeparator))
          {
            return;
          }
          // Places the caret after the existing text so the injected characters append.
          textBox.SelectionStart = TxtAmountString.Length + 1;
          string text = ((TxtAmountString.Length == 0) ? "0" : "") + DecimalSeparator;
          TextCompositionEventArgs e = new TextCompositionEventArgs(Keyboard.PrimaryDevice, new TextComposition(InputManager.Current, Keyboard.FocusedElement, text));
          e.RoutedEvent = UIElement.TextInputEvent;
          InputManager.Current.ProcessInput(e);
        }
        else if (TxtAmountString.Length < 9)
        {
          textBox.SelectionStart = TxtAmountString.Length + 1;
          TextCompositionEventArgs e2 = new TextCompositionEventArgs(Keyboard.PrimaryDevice, new TextComposition(InputManager.Current, Keyboard.FocusedElement, keyValue));
          e2.RoutedEvent = UIElement.TextInputEvent;
          InputManager.Current.ProcessInput(e2);
        }
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "NumberPadPaymentCommandExecute", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Leaves the payment screen: logs a journal event, sets _isStopCheckout, and shows the tiles
    /// again unless the card button was pressed.
    /// </summary>
    private void BackToTilesCommandExecute()
    {
      try
      {
        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalBackToTilesCommand.ToString(), "Back from payment screen") ?? "", UserInfoDTO.SellerId);
        _isStopCheckout = true;
        if (!_isCardButtonPressed)
        {
          VisibleGridTiles();
        }
        // Values changed by the smart waves calculations are restored before leaving.
        if (_smartWavesCalculationsApplied)
        {
          ReturnState();
        }

        new ViewModelLocator().SplitBillViewModel.PaymentLeft();
        TablesVM t = SelectedBasketsViewModel.SelectedBasket.CartTableObject;
        // For a table that has a BoardOption, the lock taken on it is released through the board
        // management view model.
        if (t != null && t.BoardOption.HasValue)
        {
          new ViewModelLocator().BoardManagementViewModel.TrySetImmutableLockForTable(SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId,false,false);
        }
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "BackToTilesCommandExecute", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Returns the absolute value, so a negative entry such as -50 is treated as 50; the catch
    /// shows an alert and yields 0.
    /// </summary>
    private decimal GetValueShouldBePaid(decimal enteredValue)
    {
      try
      {
        return Math.Abs(enteredValue);
      }
      catch (Exception ex)
      {
        new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
        AppLog.Error("RestaurantSalesViewModel", "TerminalPaymentCommandExecute", ex.ToString(), "");
      }
      return 0M;
    }

    /// <summary>
    /// Picks the connection object handed to TerminalPaymentService, matching the operator name
    /// case-insensitively. Baxi, PayPoint and Verifone get shared objects from
    /// ApplicationVariables. Adyen gets a new AdyenConnectionServer on every call, so the object
    /// passed to an abort is not the one passed to the start. Any other name gets a plain object.
    /// </summary>
    private object GetTerminalConnectionServerByOperator(string terminalOperator)
    {
      string text = terminalOperator.ToLower();
      object result;
      if (!(text == "baxi"))
      {
        if (!(text == "paypoint"))
        {
          if (!(text == "verifone"))
          {
            if (!(text == "adyen"))
            {
              result = new object();
            }
            else
            {
              result = new AdyenConnectionServer();
            }
          }
          else
          {
            result = ApplicationVariables.VimConnectionServer;
          }
        }
        else
        {
          result = ApplicationVariables.PointObject;
        }
      }
      else
      {
        result = ApplicationVariables.BaxiConnectionServer;
      }
      return result;
    }

    /// <summary>
    /// Starts an integrated terminal payment for TxtAmount. The outcome arrives only through the
    /// service events subscribed here, handled below.
    /// </summary>
    private void TerminalPaymentCommandExecute()
    {
      try
      {
        DebugText = string.Empty;
        _sumToTakeFromIntegratedTerminal = default(decimal);
        _sumToTakeFromIntegratedTerminal = GetValueShouldBePaid(TxtAmount);
        // The card receipt texts in _bankAxept are cleared only when nothing has been paid yet, so
        // split payments keep the earlier receipts.
        if (_leftToPay == SelectedBasketsViewModel.SelectedBasket.TotalPay)
        {
          _bankAxept.Clear();
        }
        decimal d = _leftToPay - _sumToTakeFromIntegratedTerminal;
        // The constructor arguments give 0.5 and -0.5, so a remaining balance strictly between
        // them, other than exactly zero, is rejected. Example: left 100, entered 99.70, rest 0.30
        // is refused; entered 99.50, rest 0.50 is allowed.
        if (d > 0.0m && d < new decimal(5, 0, 0, isNegative: false, 1) || d < 0.0m && d > new decimal(5, 0, 0, isNegative: true, 1))
        {
          new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgIncreaseDecreaseValue", "Incorrect rest of the balance after the transaction. Please increase or decrease the value of the payment"), false, "").ShowDialog();
          return;
        }
        // Handlers are added on every start and removed in TransactionFinished, so each started
        // transaction must end with TransactionFinished or the next start subscribes them twice.
        SubscribePOSOnTerminalPaymentServiceEvents(terminalPaymentService);
        // The amount to charge and the basket Total are passed separately to the service.
        terminalPaymentService.StartPaymentTransaction(GetTerminalConnectionServerByOperator(PosHandler.TerminalOperator), _sumToTakeFromIntegratedTerminal, SelectedBasketsViewModel.SelectedBasket.Total);
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "TerminalPaymentCommandExecute", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Asks the service to abort using the connection object for the current operator; the result
    /// comes back through the same events.
    /// </summary>
    private void CancelPaymentCommandExecute()
    {
      try
      {
        terminalPaymentService.AbortPaymentTransaction(GetTerminalConnectionServerByOperator(PosHandler.TerminalOperator));
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "CancelPaymentCommandExecute", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Subscribes this view model's handlers to every event the payment service raises; paired with
    /// UnsubscribePOSFromTerminalPaymentServiceEvents.
    /// </summary>
    private void SubscribePOSOnTerminalPaymentServiceEvents(TerminalPaymentService tps)
    {
      tps.DebugTextUpdated += new Action<string,string>(UpdateDebugText);
      tps.TransactionSuccessful += new Action<PaymentCardInfo, string>(TransactionSuccessful);
      tps.ConnectionChanged += new Action(ConnectionChanged);
      tps.TransactionStarted += new Action(TransactionStarted);
      tps.TransactionFinished += new Action (TransactionFinished);
      tps.PrintRequest += new Action<PrintRequestData, string>(PrintRequest);
      tps.AlertOrErrorOccured += new Action<string, string>(AlertOrErrorOccured);
    }

    /// <summary>
    /// Removes the handlers again; removing a newly built delegate works because delegates for the
    /// same target and method compare equal.
    /// </summary>
    private void UnsubscribePOSFromTerminalPaymentServiceEvents(TerminalPaymentService tps)
    {
      tps.DebugTextUpdated -= new Action<string, string>(UpdateDebugText);
      tps.TransactionSuccessful -= new Action<PaymentCardInfo, string>(TransactionSuccessful);
      tps.ConnectionChanged -= new Action(ConnectionChanged);
      tps.TransactionStarted -= new Action(TransactionStarted);
      tps.TransactionFinished -= new Action(TransactionFinished);
      tps.PrintRequest -= new Action<PrintRequestData, string>(PrintRequest);
      tps.AlertOrErrorOccured -= new Action<string, string>(AlertOrErrorOccured);
    }

    /// <summary>
    /// Shows service messages on the UI thread. Invoke is synchronous, so the raising thread waits
    /// until the modal dialog is closed. Only the exact strings "Error" and "Alert" are recognised;
    /// anything else shows a generic error.
    /// </summary>
    private void AlertOrErrorOccured(string typeOfWindow, string text)
    {
      Application.Current.Dispatcher.Invoke(
        () =>
        {
          switch (typeOfWindow)
          {
            case "Error":
              {
                new UcErrorMessageBox(text, true).ShowDialog();
                break;
              } 
            case "Alert":
              {
                new UcAlertMessageBox(text, true, "").ShowDialog();
                break;
              }
            default:
              {
                new UcErrorMessageBox("Unexpected type of error occured", true).ShowDialog();
                break;
              }
          }
        });
    }

    /// <summary>
    /// Prints terminal receipt text only when the request comes from the configured ECR serial;
    /// requests for other terminals are dropped.
    /// </summary>
    private void PrintRequest(PrintRequestData requestData, string textToPrint)
    {
      if (ApplicationVariables.IntegratedEcrSerial != requestData.TerminalId)
      {
        return;
      }
      try
      {
        // The text is prefixed with the code page switch and followed by a fixed control sequence
        // before being sent raw to the receipt printer.
        string data = ThermalPrint.ChangeCodePage + textToPrint + Convert.ToChar(29).ToString() + "V" + Convert.ToChar(66).ToString() + Convert.ToChar(60).ToString();
        RawPrinterHelper.SendStringToPrinter(PosHandler.ReceiptPrinter, data);
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "PrintRequest", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Clears the debug text and hides the cancel button when the terminal connection changes.
    /// Dispatcher.CurrentDispatcher is the dispatcher of the thread raising the event.
    /// </summary>
    private void ConnectionChanged()
    {
      Dispatcher.CurrentDispatcher.Invoke(
        () =>
        {
          DebugText = string.Empty;
          CancelPaymentVisibility = System.Windows.Visibility.Hidden.ToString();
        });
    }

    /// <summary>
    /// Locks the other payment methods, shows the debug and cancel controls and hides the back
    /// button while the terminal works; a negative basket Total (a refund) also shows the return
    /// progress bar.
    /// </summary>
    private void TransactionStarted()
    {
      Application.Current.Dispatcher.Invoke(
        () =>
        {
          LockNonTerminalButtons();
          DebugVisibility = System.Windows.Visibility.Visible.ToString();
          CancelPaymentVisibility = System.Windows.Visibility.Visible.ToString();
          BtnBackToTilesVisibility = Visibility.Collapsed.ToString();
          if (SelectedBasketsViewModel.SelectedBasket.Total < 0.0m)
          {
            IsVisibleReturnProgressBar = Visibility.Visible.ToString();
          }
        });
    }

    /// <summary>
    /// Runs after each transaction whatever its outcome, unsubscribing first so the next
    /// TerminalPaymentCommandExecute starts from a clean set of handlers.
    /// </summary>
    private void TransactionFinished()
    {
      Application.Current.Dispatcher.Invoke(
        () =>
        {
          UnsubscribePOSFromTerminalPaymentServiceEvents(terminalPaymentService);
          UnlockNonTerminalButtons();
          CancelPaymentVisibility = System.Windows.Visibility.Collapsed.ToString();

          // If first transaction did not finish successfully and there is no payment already
          // made, make back to tiles button visible (second part of condition - _listPayment).
          if (!terminalPaymentService.IsLastTransactionSuccessful && _listPayment.Count == 0)
          {
            BtnBackToTilesVisibility = System.Windows.Visibility.Visible.ToString();  
          }

          // Hide back to tile button in case of refund
          if(SelectedBasketsViewModel.SelectedBasket.Total < 0.0m)
          {
            // The refund check runs last, so for a negative Total the back button stays hidden
            // even when the first condition showed it.
            BtnBackToTilesVisibility = Visibility.Collapsed.ToString();
          }
        });
    }

    /// <summary>
    /// Handles an approved card payment. _transactionInProgress drops a repeated success event
    /// while one is being processed, and an empty basket ignores the event. Because
    /// Dispatcher.Invoke is synchronous, the flag is cleared only after the UI work and
    /// IntegratedTerminalPaymentAccepted have completed.
    /// </summary>
    private void TransactionSuccessful(PaymentCardInfo paymentInfo, string terminalId)
    {
      if (_transactionInProgress || !SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Any())
      {
        return;
      }

      _transactionInProgress = true;
      
      // For Verifone, successes reported for a terminal other than the configured ECR serial are
      // ignored, and the guard flag is released first.
      if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString() && ApplicationVariables.IntegratedEcrSerial != terminalId)
      {
        _transactionInProgress = false;
        return;
      }
      // The terminal's result text is stored with its line breaks converted to the platform's
      // newline.
      _bankAxept.Add(paymentInfo.ResultString.Replace("\n", Environment.NewLine));
      lastCardData = paymentInfo;
      Application.Current.Dispatcher.Invoke(
        () =>
        {
          DebugVisibility = System.Windows.Visibility.Visible.ToString();
          CancelPaymentVisibility = System.Windows.Visibility.Collapsed.ToString();
          if (SelectedBasketsViewModel.SelectedBasket.TotalPay < 0.0m)
          {
            IsVisibleReturnProgressBar = System.Windows.Visibility.Collapsed.ToString();
          }
          // Adds a summary row for the authorized amount, plus a separate row for any tip.
          AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL"), paymentInfo.AuthorizedAmount);
          if (paymentInfo.TipsAmount > 0.0m)
          {
            AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("TipsIntegratedTerminalPaymentType", "TIPS (INTEGRATED TERMINAL)"), paymentInfo.TipsAmount);
          }
          IntegratedTerminalPaymentAccepted(paymentInfo);
        });
      _transactionInProgress = false;
    }

    /// <summary>
    /// Appends terminal status text to DebugText, skipping a message that matches the current end
    /// of the text so repeated updates are not doubled. Verifone text is filtered by terminal id,
    /// and other operators such as Adyen add nothing here. The return inside the lambda only leaves
    /// the lambda.
    /// </summary>
    public void UpdateDebugText(string debugText, string terminalId)
    {
      Dispatcher.CurrentDispatcher.Invoke(
        () =>
        {

          if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString())
          {
            if (ApplicationVariables.IntegratedEcrSerial != terminalId)
            {
              return;
            }
            if (!DebugText.EndsWith(debugText))
            {
              DebugText += debugText;
            }
          }
          else if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString())
          {
            if (!DebugText.EndsWith(debugText))
            {
              DebugText += debugText;
            }
          }
          else if (PosHandler.TerminalOperator == EnumTerminalOperators.baxi.ToString() && !DebugText.EndsWith(debugText))
          {
            DebugText += debugText;
          }
        });
    }

    /// <summary>
    /// Builds one payment summary row and appends it to _spPaymentSummary, so it must run on the UI
    /// thread. It uses three equal columns and two rows: the name spans the first two columns, the
    /// value is right-aligned in the third, and a dashed gray 1-pixel line spans the whole second
    /// row.
    /// </summary>
    private void AddRectangleToPaymentSummaryGrid(string transactionName, decimal transactionValue)
    {
      Grid grid = new Grid();
      grid.ColumnDefinitions.Add(new ColumnDefinition
      {
        Width = new GridLength(3.0, GridUnitType.Star)
      });
      grid.ColumnDefinitions.Add(new ColumnDefinition
      {
        Width = new GridLength(3.0, GridUnitType.Star)
      });
      grid.ColumnDefinitions.Add(new ColumnDefinition
      {
        Width = new GridLength(3.0, GridUnitType.Star)
      });
      grid.RowDefinitions.Add(new RowDefinition
      {
        Height = new GridLength(2.0, GridUnitType.Star)
      });
      grid.RowDefinitions.Add(new RowDefinition
      {
        Height = new GridLength(2.0, GridUnitType.Star)
      });
      Label obj = new Label
      {
        Content = (transactionName + " :"),
        HorizontalAlignment = HorizontalAlignment.Left
      };
      Grid.SetColumn(obj, 0);
      Grid.SetColumnSpan(obj, 2);
      Grid.SetRow(obj, 0);
      obj.Foreground = new SolidColorBrush(SearchBoxTextColor);
      grid.Children.Add(obj);
      Label obj2 = new Label
      {
        Content = transactionValue.ToString("N", CultureInfo.CurrentCulture),
        HorizontalAlignment = HorizontalAlignment.Right
      };
      Grid.SetColumn(obj2, 2);
      Grid.SetRow(obj2, 0);
      obj2.Foreground = new SolidColorBrush(SearchBoxTextColor);
      grid.Children.Add(obj2);
      System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
      SolidColorBrush stroke = new SolidColorBrush(Colors.Gray);
      rectangle.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
      rectangle.Stroke = stroke;
      rectangle.StrokeThickness = 1.0;
      rectangle.Height = 1.0;
      rectangle.StrokeDashArray = new DoubleCollection
            {
                2.0,
                4.0
            };
      rectangle.SetValue(Grid.RowProperty, 1);
      rectangle.SetValue(Grid.ColumnProperty, 0);
      rectangle.SetValue(Grid.ColumnSpanProperty, 3);
      grid.Children.Add(rectangle);
      _spPaymentSummary.Children.Add(grid);
    }

    /// <summary>
    /// Records an approved terminal payment and settles the balance. One card PaymentVM is added
    /// for the authorized amount, and a second one for the tip if it is positive, each with a
    /// journal entry. The tip is not counted against _leftToPay.
    /// </summary>
    private void IntegratedTerminalPaymentAccepted(PaymentCardInfo cardInfo)
    {
      try
      {
        decimal authorizedAmount = cardInfo.AuthorizedAmount;
        decimal tipsAmount = cardInfo.TipsAmount;
        string resultString = cardInfo.ResultString;
        string maskedPan = cardInfo.MaskedPan;
        string paymentBrand = cardInfo.PaymentBrand;
        PaymentVM paymentVM = new PaymentVM
        {
          PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL"),
          PaymentTypeId = PaymentTypesHandler.CardPaymentTypeId,
          Amount = authorizedAmount,
          PaidAmount = authorizedAmount,
          TerminalText = resultString,
          CardMaskedPan = maskedPan,
          CardPaymentBrand = paymentBrand,
        };
        _listPayment.Add(paymentVM);
        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCardPayment.ToString(), "Terminal(Integrated) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " + paymentVM.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
        if (tipsAmount > 0.0m)
        {
          PaymentVM paymentVM2 = new PaymentVM
          {
            PaymentType = _langDataVM.GetLangDictValue("TipsIntegratedTerminalPaymentType", "TIPS (INTEGRATED TERMINAL)"),
            PaymentTypeId = PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId,
            Amount = tipsAmount,
            PaidAmount = tipsAmount,
            TerminalText = resultString,
            CardMaskedPan = maskedPan,
            CardPaymentBrand = paymentBrand,
          };
          _listPayment.Add(paymentVM2);
          ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsIntegratedTerminalPayment.ToString(), "Terminal(Integrated) tips payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " + paymentVM2.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
        }
        SelectedBasketsViewModel.SelectedBasket.RoundOff = 0.0m;
        // Exact payment: the balance becomes zero and the order closes below; _totalPaid and
        // TotalPaid are not changed in this branch.
        if (authorizedAmount == _leftToPay)
        {
          _leftToPay = default(decimal);
        }
        else if (authorizedAmount > _leftToPay)
        {
          _leftToPay -= authorizedAmount;
          _totalPaid += authorizedAmount;
          TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);
          decimal num = Math.Round(_leftToPay, 0, MidpointRounding.AwayFromZero);
          decimal roundOff = _leftToPay;
          // The cash line is added only when the list has no negative payment yet, but the summary
          // row and _totalPaid are adjusted in either case.
          if (_listPayment.FindIndex((PaymentVM item) => item.Amount < 0.0m) == -1)
          {
            PaymentVM item2 = new PaymentVM
            {
              Amount = num,
              PaidAmount = num,
              PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
              PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId,
              TerminalText = "Overpay during integrated terminal transaction",                            
            };
            _listPayment.Add(item2);
          }
          AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("CashPaymentType", "CASH"), num);
          _totalPaid += num;
          TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);
          SelectedBasketsViewModel.SelectedBasket.RoundOff = num - roundOff;
          CoreHelper.OpenSecondaryScreen(3, _listPayment, 0.ToString("N", CultureInfo.CurrentCulture), "");
        }
        else if (authorizedAmount < _leftToPay)
        {
          BtnBackToTilesVisibility = System.Windows.Visibility.Hidden.ToString();
          _leftToPay -= authorizedAmount;
          decimal num = _leftToPay;
          ToPay = num.ToString("N", CultureInfo.CurrentCulture);
          TxtAmount = num;
          CoreHelper.OpenSecondaryScreen(3, _listPayment, ToPay, SelectedBasketsViewModel.SelectedBasket.Total.ToString("N", CultureInfo.CurrentCulture));
          _totalPaid += authorizedAmount;
          TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);
        }
        // A balance of zero or below finishes the sale and closes the order view.
        if (_leftToPay <= 0.0m)
        {
          ToPay = string.Empty;
          CoreHelper.OpenSecondaryScreen(5, _listPayment, 0.ToString("N", CultureInfo.CurrentCulture), SelectedBasketsViewModel.SelectedBasket.Total.ToString("N", CultureInfo.CurrentCulture));
          CloseOrderView(false, true);
        }
        // The per-transaction amount and tips are reset for the next payment.
        _sumToTakeFromIntegratedTerminal = 0.0m;
        TipsAmount = 0.0m;
      }
      catch (Exception ex)
      {
        AppLog.Error("RestaurantSalesViewModel", "PaymentAccepted", ex.ToString(), "");
      }
    }

    /// <summary>
    /// Stops the Vipps polling timer for good: it unhooks the tick handler, disposes the timer
    /// unless IsDisposed reports it already disposed, and drops the reference. VippsTimerResponse
    /// must be non-null on entry.
    /// </summary>
    private void KillVippsTimer()
    {
      VippsTimerResponse.Elapsed -= CheckVippsPaymentTimerTick;
      if (!VippsTimerResponse.IsDisposed())
      {
        VippsTimerResponse.Dispose();
      }
      VippsTimerResponse = null;
    }

    /// <summary>
    /// Shows the Vipps error messages, skipping empty ones and joining the rest with line breaks.
    /// When that list is null it shows the Azure response message instead, which the
    /// null-conditional chain leaves null if any part is missing.
    /// </summary>
    private void ShowVippsErrors(VippsErrorResponse errors)
    {
      string messageBoxText = string.Empty;
      if (errors.VippsErrors != null)
        messageBoxText = string.Join("\n", errors.VippsErrors.Where(x => !String.IsNullOrEmpty(x.ErrorMessage)).Select(x => x.ErrorMessage).ToList());
      else
        messageBoxText = errors.AzureError?.ResponseInfo?.ResponseMessage;
      new UcErrorMessageBox(messageBoxText, false).ShowDialog();
    }
  }
}
