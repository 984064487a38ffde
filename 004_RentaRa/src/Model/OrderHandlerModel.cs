/*
 * Loads the order-handling list from the API through TelreVoClass and turns each order into an
 * OrderHandlerVM row with its number, date, customer name and total amount. An unauthorized reply
 * leads to one call to CommonSettings.GetAccessToken and a single retry. Any exception is logged,
 * and the rows built up to that point are returned, so callers get a list, possibly empty, instead
 * of an exception.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using TelreVo;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;

namespace RentaRa.Model
{
    public class OrderHandlerModel
    {
        private TelreVoClass _syncClass = new TelreVoClass();
        public List<OrderHandlerVM> GetOrderHandling()
        {
            int page_size = 100;
            List<OrderHandlerVM> OrderHandlerVMList = new List<OrderHandlerVM>();

            try
            {
                OrderHandlerListClass result = new OrderHandlerListClass();
                // Makes at most two calls. The loop ends after the first reply unless it is
                // unauthorized, and it always ends after the second.
                for (int attempt = 0; ; attempt++)
                {
                    result = _syncClass.ReceiveAllOrderHandlingList(page_size, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl,
                        ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix, false);
                    if (!result.isUnauthorized || attempt > 0) break;
                    CommonSettings.GetAccessToken("", "");
                }

                // A failed status or a null list leaves the returned list empty.
                if (result.status && result.order_handling_list != null)
                {
                    decimal totalAmount = new decimal();
                    foreach (var item in result.order_handling_list)
                    {
                        OrderHandlerVM orderHandlerVM = new OrderHandlerVM();
                        orderHandlerVM.OrderNumber = item.receiptNumber;
                        orderHandlerVM.OrderDate = item.createdAt;
                        orderHandlerVM.CustomerName = item.customer_info.name;
                        // Reset for each order so its amount covers only its own lines; 2 × 49.50
                        // plus 1 × 10.00 gives "109.00". The "0.00" format uses the current
                        // culture's decimal separator.
                        totalAmount = new decimal();
                        foreach (var details in item.order_details)
                        {
                            totalAmount += (details.productPriceIncludingVat * details.quantity);
                        }
                        orderHandlerVM.Amount = totalAmount.ToString("0.00");
                        OrderHandlerVMList.Add(orderHandlerVM);
                    }
                }
            }
            catch (DbEntityValidationException dbEx)
            {
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        AppLog.Error("DepartmentStockModel", "GetOrderHandling(2)", " == >Property: " + validationError.PropertyName + ", Error: " + validationError.ErrorMessage ?? "", "");
                    }
                }
            }
            catch (UpdateException ex)
            {
                AppLog.Error("DepartmentStockModel", "GetOrderHandling(3)", ex.ToString(), "");
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("DepartmentStockModel", "GetOrderHandling(4)", ex.ToString(), "");
            }
            catch (Exception ex)
            {
                AppLog.Error("DepartmentStockModel", "GetOrderHandling(5)", ex.ToString(), "");
            }

            return OrderHandlerVMList;
        }
    }
}
