/*
 * Runs the SmartWaves loyalty flow for a sale and hands any chosen discount back through a
 * callback supplied by the caller. SmartWavesLogic resolves a phone number, either passed in or
 * read from the customer record by uuid, and looks the member up in SmartWaves. On status "200"
 * the user picks a campaign in a dialog, loyalty is calculated for the product tile list, and the
 * campaign and result go to the callback. Otherwise a phone-number dialog offers a new lookup, a
 * retry or a quick customer creation that re-enters SmartWavesLogic. Errors are logged, not
 * thrown. RegisterPurchase uses the same SmartWaves client as the lookups, and that client can be
 * replaced from the dialog.
 */
namespace RentaRa.SmartWaves
{
    using System;
    using System.Collections.Generic;
    using System.Net.NetworkInformation;
    using System.Windows;
    using Common;
    using Model;
    using Model.VM;
    using TelreVo;
    using ViewModel.ViewModel;
    using Views;
    using Views.UserControls;

    public class SmartWavesBase
    {
        private readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
        private readonly Action<CampaignsInfo, CalculateLoyaltyResponse> _applySmartWavesDiscount;
        /// <summary>
        /// Built from the department key and secret at construction; it is not readonly because the
        /// phone dialog can rebuild it.
        /// </summary>
        private SmartWaves _smartWavesClass = new SmartWaves(DepartmentHandler.SmartWavesKey, DepartmentHandler.SmartWavesSecret);
        private readonly TelreVoClass _syncClass = new TelreVoClass();
        /// <summary>
        /// Holds the caller's list itself, so changes the caller makes to it before a lookup are
        /// seen by CalculateLoyalty.
        /// </summary>
        private readonly List<TilesVM> _listTileProduct;

        /// <summary>
        /// Overwritten by every lookup with the number SmartWaves reports, and set to null when the
        /// response or its nested member is missing.
        /// </summary>
        public string CustomerPhoneNumber;


        public SmartWavesBase(Action<CampaignsInfo, CalculateLoyaltyResponse> applySmartWavesDiscountFunc, List<TilesVM> listTileProduct)
        {
            _applySmartWavesDiscount = applySmartWavesDiscountFunc;
            _listTileProduct = listTileProduct;
        }

        /// <summary>
        /// With an empty phone number and a default (empty) Guid, no lookup is made and the flow
        /// goes straight to the phone-number dialog.
        /// </summary>
        public void SmartWavesLogic(Guid customerUuid, string customerPhoneNumber = "")
        {
            try
            {
                // get customerPhoneNumber if don't send by application
                if (string.IsNullOrEmpty(customerPhoneNumber))
                {
                    if (customerUuid != default)
                    {
                        var tilesModel = new TilesModel();
                        customerPhoneNumber = tilesModel.GetCustomerDetails(customerUuid).PhoneNumber;
                    }
                }

                // try to get client from sw by phone number
                if (!string.IsNullOrEmpty(customerPhoneNumber))
                {
                    // The lookup also refreshes CustomerPhoneNumber as a side effect.
                    var smartWavesInfo = SmartWavesGetInfoByPhone(customerPhoneNumber);
                    // StatusCode is compared as the string "200", not as a number.
                    if (smartWavesInfo != null && smartWavesInfo.StatusCode == "200")
                    {
                        ApplySmartWavesCampaingLogic(smartWavesInfo);
                        // Returning here skips the phone dialog, even when no campaign ends up
                        // being chosen.
                        return;
                    }
                }

                // Reached when no number could be found, the lookup returned null, or the status
                // was not "200".
                ShowCustomerPhoneNumberScreen();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SmartWavesLogic", ex.ToString());
            }
        }

        private ClientInfoResponse SmartWavesGetInfoByPhone(string customerPhoneNumber)
        {
            var smartWavesInfo = _smartWavesClass.GetInfoByPhoneNumber(customerPhoneNumber);
            CustomerPhoneNumber = smartWavesInfo?.Data?.Member?.PhoneNumber;
            return smartWavesInfo;
        }

        private void ApplySmartWavesCampaingLogic(ClientInfoResponse smartWavesInfo)
        {
            // A campaign dialog closed without a selection gives null, and then no loyalty is
            // calculated and the callback is not invoked.
            var campaignInfo = SelectCampaing(smartWavesInfo);
            if (campaignInfo == null)
            {
                return;
            }

            var clacLoyalty = _smartWavesClass.CalculateLoyalty(smartWavesInfo.Id, campaignInfo.Id, _listTileProduct);
            _applySmartWavesDiscount.Invoke(campaignInfo, clacLoyalty);
        }

        private void ShowCustomerPhoneNumberScreen()
        {
            try
            {
                var input = new UcInputBox(_langDataVM.GetLangDictValue("ClientVerificationFormSmartWavesTitle", "Client verification form in the SmartWaves system"), _langDataVM.GetLangDictValue("PleaseEnterPhoneNo", "Please Enter Phone No. : "), string.Empty, false, "", 15, true, true);
                bool? resultClacel = input.ShowDialog();
                // Only a true dialog result goes on; false or null ends the flow silently.
                if (resultClacel == true)
                {
                    // Only the literal "ok" counts as confirmation; any other OkText on a true
                    // result falls to the client rebuild below.
                    if (input.OkText == "ok")
                    {
                        if (!string.IsNullOrEmpty(input.Answer.Trim()))
                        {
                            var customerPhoneNumber = input.Answer.Trim();
                            // The department switch is checked only after a number has been typed;
                            // when it is off, the typed number is dropped.
                            if (!DepartmentHandler.SmartWavesStatus)
                                return;
                            var smartWavesInfo = SmartWavesGetInfoByPhone(customerPhoneNumber);
                            if (smartWavesInfo != null && smartWavesInfo.StatusCode == "200")
                            {
                                ApplySmartWavesCampaingLogic(smartWavesInfo);
                            }
                            else
                            {
                                //callAnotherSctreen
                                var notifyCallAnother = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("ClientVerificationFormSmartWavesTitle", "Client verification form in the SmartWaves system"), _langDataVM.GetLangDictValue("PhoneNumberNotFound", "Phone number not found, try again ?"), _langDataVM.GetLangDictValue("lblYes", "Yes"), _langDataVM.GetLangDictValue("lblNo", "No"), true, _langDataVM.GetLangDictValue("lblCreateEditUser", "Create/Edit User"), true, _langDataVM.GetLangDictValue("lblYes", "Yes"), _langDataVM.GetLangDictValue("lblCreateEditUser", "Create/Edit User"));
                                resultClacel = notifyCallAnother.ShowDialog();
                                if (resultClacel == true)
                                {
                                    // The question box's OkText is compared with the same
                                    // localized "Yes" label passed to it, so both must come from
                                    // the same key.
                                    if (notifyCallAnother.OkText == _langDataVM.GetLangDictValue("lblYes", "Yes"))
                                    {
                                        // Each retry re-enters this method recursively, adding a
                                        // stack frame per attempt.
                                        ShowCustomerPhoneNumberScreen();
                                    }
                                    else
                                    {
                                        var quickCustomerAdd = SmartWavesQuickCustomerAdd(customerPhoneNumber);
                                        // Guid.Empty marks a failed quick add, whether SmartWaves
                                        // refused the number or the local insert threw.
                                        if (quickCustomerAdd != default)
                                        {
                                            // Re-enters the full flow with the new uuid and the
                                            // typed number, so the lookup runs again and the
                                            // dialog reopens if the member is still not found.
                                            SmartWavesLogic(quickCustomerAdd, customerPhoneNumber);
                                        }
                                        else
                                        {
                                            var errorMessageBox = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgFailedCreateCustomer", "Failed to create customer in BO."), true);
                                            errorMessageBox.ShowDialog();
                                            // After the error message the phone dialog opens
                                            // again, so the user can retry or cancel.
                                            ShowCustomerPhoneNumberScreen();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Rebuilds the SmartWaves client from the current department key and
                        // secret, replacing the one RegisterPurchase will later use.
                        _smartWavesClass = new SmartWaves(DepartmentHandler.SmartWavesKey, DepartmentHandler.SmartWavesSecret);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ShowCustomerPhoneNumberScreen", ex.ToString());
            }
        }

        /// <summary>
        /// The local customer is inserted only after SmartWaves accepted the phone number; a
        /// refusal or any exception returns Guid.Empty.
        /// </summary>
        private Guid SmartWavesQuickCustomerAdd(string phoneNumber)
        {
            try
            {
                if (SendPhoneNumberToSmartWaves(phoneNumber))
                {
                    // With no name available, the phone number also serves as the customer name.
                    var customerToAdd = new CustomersVM
                    {
                        CustomerId = 0,
                        CustomerName = phoneNumber,
                        Address = string.Empty,
                        Email = string.Empty,
                        PhoneNumber = phoneNumber,
                        ZipCode = string.Empty,
                        IsSmartWaves = true,
                        Location = string.Empty,
                        Comments = string.Empty
                    };

                    var addCustModel = new AddCustomerModel();

                    return addCustModel.InsertCustomer(customerToAdd);
                }

            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SmartWavesQuickCustomerAdd", ex.ToString());
            }

            return default;
        }

        private bool SendPhoneNumberToSmartWaves(string phoneNumber)
        {
            // Sends the number through the general API settings held in ApplicationVariables and
            // reports only the Status flag of the result.
            return _syncClass.QuickSendCustomerToSmartWaves(phoneNumber, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName,
                ApplicationVariables.ApiHeaderValuePrefix).Status;
        }

        private CampaignsInfo SelectCampaing(ClientInfoResponse info)
        {
            return ShowSelectCampaingDialog(info);
        }

        /// <summary>
        /// Returns whatever selection the dialog holds after it closes, and null if building or
        /// showing it throws.
        /// </summary>
        private CampaignsInfo ShowSelectCampaingDialog(ClientInfoResponse info)
        {
            try
            {
                var campaigns = new SmartWavesSelectCampaignView(info);
                campaigns.ShowDialog();
                return campaigns.SelectedCampaignsInfo;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ShowSelectCampaingDialog", ex.ToString());
            }
            return null;
        }

        internal RegisterPurchaseResponse RegisterPurchase()
        {
            return _smartWavesClass.RegisterPurchase();
        }
    }
}
