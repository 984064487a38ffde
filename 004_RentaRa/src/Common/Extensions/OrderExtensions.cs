/*
 * Extension setters that fill an OrderVM's fields from checkout data. Most copy a value straight
 * across, but a few guard or derive their result. The customer name is looked up through a shared
 * SalesOrderModel, and blank return or handling numbers are ignored. The offline and invoice flags
 * are worked out from receipt lines and payments.
 */
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.Common.Extensions
{
	public static class OrderExtensions
	{
		public static void AddTableNumberToOrder(this OrderVM order, int? tableNumber)
		{
			order.TableNumber = tableNumber;
		}

		/// <summary>
		/// A single model instance, created when this class is initialized and shared by every
		/// customer lookup.
		/// </summary>
		private static SalesOrderModel _salesOrderModel = new SalesOrderModel();

		public static void AddCustomerInfoToOrder(this OrderVM order, Guid customerUuid)
		{
			// default(Guid) equals Guid.Empty, so an empty id leaves both the customer name and
			// the customer id untouched.
			if (customerUuid == default(Guid) || customerUuid == Guid.Empty) return;

			order.CustomerName = _salesOrderModel.GetCustomerName(customerUuid);
			order.CustomerUuid = customerUuid;
		}
		public static void AddCommentToOrder(this OrderVM order, string comment)
		{
			order.Comments = comment;
		}
		public static void AddReferenceNumberToOrder(this OrderVM order, string referenceNumber)
		{
			order.OrderReference = referenceNumber;
		}
		public static void AddReturnPaymentCommentToOrder(this OrderVM order, string returnPaymentComment)
		{
			order.ReturnPaymentDescription = returnPaymentComment;
		}
		public static void AddTakeAwayStateToOrder(this OrderVM order, bool isTakeAway)
		{
			order.IsOrderTakeAway = isTakeAway;
		}
		public static void AddReceiptTypeValueToOrder(this OrderVM order, string receiptType, string receiptTypeValue)
		{
			order.ReceiptType = receiptType;
			order.ReceiptTypeValue = receiptTypeValue;
		}
		public static void AddPosIdToOrder(this OrderVM order, int posId)
		{
			order.PosId = posId;
		}
		public static void AddPlacedByInfoToOrder(this OrderVM order, string sellerName)
		{
			order.PlacedBy = sellerName;
		}
		public static void AddReturnOrderInfoToOrder(this OrderVM order, string returnOrderNumber)
		{
			if (!string.IsNullOrWhiteSpace(returnOrderNumber))
			{
				order.ReturnOrderNumber = returnOrderNumber;
				// Only a non-blank return number marks the order as a return, and a blank one
				// never clears an IsReturn that was set earlier.
				order.IsReturn = true;
			}
		}
		public static void AddOrderHandlingInfoToOrder(this OrderVM order, string orderHandlingNumber)
		{
			if (!string.IsNullOrWhiteSpace(orderHandlingNumber))
				order.OrderHandlingReceiptNumber = orderHandlingNumber;
		}
		public static void AddIsOfflineStateToOrder(this OrderVM order, List<string> bankAxept)
		{
			// The text searched for depends on whether the terminal operator string equals the
			// baxi enum name.
			var offLineTransactionTxt = PosHandler.TerminalOperator.Equals(EnumTerminalOperators.baxi.ToString()) ? "KUNDE-EKSEMPLAR" : "KORTHOLDERS KOPI";

			// Sets the flag only when some receipt line contains that text. Otherwise the flag
			// keeps its earlier value and is never reset to false.
			if (bankAxept is not null && bankAxept.Any(m => m.Contains(offLineTransactionTxt)))
				order.IsOfflineTransaction = true;
		}
		public static void AddIsInvoiceStateToOrder(this OrderVM order, List<PaymentVM> payments)
		{
			if (payments is not null)
			{
				// Unlike the offline flag, this writes false when no payment uses the invoice
				// type, while a null list leaves the flag unchanged.
				order.IsInvoicePaymentOrder = payments.Any(m => m.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId);
			}
		}
	}
}
