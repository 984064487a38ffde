/*
 * Answers whether a licence module is active by looking up the enum member's name in a
 * case-insensitive set of module codes. Load swaps in a whole new set in one assignment. Every
 * IsActive property is computed on each read, so they all follow the latest Load without any
 * caching. Before the first Load the set is empty and every property returns false.
 */
using RentaRa.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.Common
{
    /// <summary>
    /// The modules of the licence that are active on this POS (the active rows of the Modules table, by their EnumModules code).
    /// </summary>
    public static class ModulesHandler
    {
        #region Private Fields

        /// <summary>
        /// Starts empty, so every module reads as inactive until Load runs. The ordinal ignore-case
        /// comparer makes "Tips" and "tips" one code.
        /// </summary>
        private static HashSet<string> _activeModuleCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        #endregion Private Fields

        #region Public Properties

        public static bool IsActiveStockUpdate => IsActive(EnumModules.stock_update);
        public static bool IsActiveGiftVoucher => IsActive(EnumModules.giftcard);
        public static bool IsActiveCreditNote => IsActive(EnumModules.creditnote);
        public static bool IsActiveTakeAway => IsActive(EnumModules.take_away);
        public static bool IsActiveBoardManagement => IsActive(EnumModules.board_management);
        public static bool IsActiveInvoice => IsActive(EnumModules.invoice);
        public static bool IsActiveProductScale => IsActive(EnumModules.product_scale);
        public static bool IsActiveConnectedProducts => IsActive(EnumModules.connected_products);
        public static bool IsActiveHoldOrder => IsActive(EnumModules.hold_order);
        public static bool IsActiveWasteProducts => IsActive(EnumModules.waste_products);
        public static bool IsActiveByttelapp => IsActive(EnumModules.byttelapp);
        public static bool IsActiveKitchenPrinters => IsActive(EnumModules.kitchen_printers);
        public static bool IsActiveOrderAndHandling => IsActive(EnumModules.order_and_handling);
        public static bool IsActiveCustomPaymentMethods => IsActive(EnumModules.custom_payment_methods);
        public static bool IsActivePriceRules => IsActive(EnumModules.price_rules);
        public static bool IsActiveCustomerDiscounts => IsActive(EnumModules.customer_discounts);
        public static bool IsActiveDualScreenBuilder => IsActive(EnumModules.dual_screen_builder);
        public static bool IsActiveCustomerVoucher => IsActive(EnumModules.customer_voucher);
        public static bool IsActiveCondiment => IsActive(EnumModules.condiment);
        public static bool IsActiveMultipayment => IsActive(EnumModules.multipayment);
        public static bool IsActiveTips => IsActive(EnumModules.tips);
        public static bool IsActiveSmartWaves => IsActive(EnumModules.integration_smart_waves);
        public static bool IsActiveMultipleBaskets => IsActive(EnumModules.multiple_baskets_with_seller);
        public static bool IsActiveVippsIntegrated => IsActive(EnumModules.vipps_integrated);
        public static bool IsActiveVippsPaymentsViaBOHandling => IsActive(EnumModules.vipps_payments_via_bo_handling);
        public static bool IsActiveCheckInOut => IsActive(EnumModules.check_in_out);

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Takes the codes of the active modules.
        /// </summary>
        public static void Load(IEnumerable<string> activeModuleCodes)
        {
            // Null or whitespace-only codes are dropped and the rest trimmed, so " tips " counts
            // as tips; duplicates collapse into one entry. A null sequence makes Where throw
            // ArgumentNullException before the assignment, so the earlier set stays.
            _activeModuleCodes = new HashSet<string>(activeModuleCodes.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()), StringComparer.OrdinalIgnoreCase);
        }

        #endregion Public Methods

        #region Private Methods

        private static bool IsActive(EnumModules module)
        {
            // Matching is by the enum member's name, e.g. EnumModules.take_away matches the code
            // "TAKE_AWAY", so renaming a member changes which database code turns its property on.
            return _activeModuleCodes.Contains(module.ToString());
        }

        #endregion Private Methods
    }
}
