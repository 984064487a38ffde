using GalaSoft.MvvmLight;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.ViewModel.DialogProviders;
using RentaRa.ViewModel.ViewModel;
using System;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// Check-in of the employees (the check_in_out module): an employee who logs in is asked to check in, and the check-in is kept in the journal.
    /// </summary>
    public class CheckInCheckOutViewModel : ViewModelBase
    {
        private readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        public void AskforCheckedIn()
        {
            try
            {
                if (!ModulesHandler.IsActiveCheckInOut)
                {
                    return;
                }

                if (MessageBoxManager.ShowQuestionDialog("AskForCheckIn", "Do you want to check in?") == true)
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                        _langDataVM.GetLangDictValue("JournalEmployeeCheckedIn", "Employee checked in.") + " " + _langDataVM.GetLangDictValue("UserName", "Username") + ": " + UserInfoDTO.UserName,
                        UserInfoDTO.SellerId);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CheckInCheckOutViewModel", "AskforCheckedIn", ex.ToString(), "");
            }
        }
    }
}
