namespace RentaRa.Common.Enums
{
    public enum LanguageCode
    {
        no,
        en
    }

    public enum EnumPaymentMethods
    {
        cash,
        card,
        giftcard,
        creditnote,
        invoice,
        customer_voucher,
        tips_total_sum,
        tips_cash_manual,
        tips_terminal_manual,
        tips_terminal_integrated,
        vipps_integrated,
        tips_vipps_integrated
    }

    public enum EnumPermissions
    {
        POS_TEAMVIEWER_SUPPORT,
        POS_SETTINGS,
        POS_SYNC_CONFIG,
        POS_STOCK_UPDATE
    }

    public enum EnumDepartmentTypes
    {
        standard,
        restaurant,
        retail,
        bar
    }

    public enum EnumModules
    {
        stock_update,
        giftcard,
        creditnote,
        teamviewer_support,
        take_away,
        board_management,
        invoice,
        check_in_out,
        campaign_discount,
        product_scale,
        connected_products,
        hold_order,
        waste_products,
        byttelapp,
        kitchen_printers,
        order_and_handling,
        custom_payment_methods,
        price_rules,
        customer_discounts,
        is_customer_groups_allow_with_price_rules,
        dual_screen_builder,
        customer_voucher,
        customer_voucher_prefill,
        condiment,
        multipayment,
        tips,
        integration_smart_waves,
        quick_sales_update,
        multiple_baskets_with_seller,
        vipps_integrated,
        vipps_payments_via_bo_handling
    }

    public enum EnumSearchModes
    {
        ByNumber,
        ByName,
        ByPrice,
        ByStock
    }

    public enum EnumPosTheme
    {
        DefaultTheme,
        DarkTheme
    }

    public enum EnumKeyboardSettings
    {
        HideKeyboardHideButton,
        HideKeyboardDisplayButton,
        DisplayKeyboardDisplayButton
    }

    public enum EnumJournalEventCodes
    {
        PosStart = 13001,
        PosShutDown,
        EmpLogIn,
        EmpLogOut,
        OpenDrawer,
        CloseDrawer,
        UpdatePos,
        XReport,
        ZReport,
        SuspendTransaction,
        ResumeTransaction,
        SalesReceipt,
        ReturnReceipt,
        CopyReceipt,
        ProFormaReceipt,
        DeliveryReceipt,
        TrainingReceipt,
        OtherReceipts,
        CashWithDraw,
        ExportJournal,
        PriceChange,
        PriceCheck,
        TrainingModeOn,
        TrainingModeOff,
        MemoryFull,
        Other = 13999
    }

    public enum EnumConnectionType
    {
        TCP,
        COM
    }

    public enum EnumPosScreenTypes
    {
        pt1024x768ls,
        pt1366x768ls,
        pt1280x800pt,
        pt1920x1080ls
    }

    public enum EnumCounterCodes
    {
        NumberOfSalesReceiptsValue,
        NumberOfCashDrawerOpen,
        NumberOfSalesReceiptCopiesValue,
        NumberOfTemporaryReceiptsValue,
        NumberOfCancelledOrdersValue,
        NumberOfChangedPriceValue,
        NumberOfDiscountsValue,
        NumberOfChangedQuantityValue,
        NumberOfTakeAwayOn,
        NumberOfTakeAwayOff,
        NumberOfInvoiceReceiptsValue,
        NumberOfGiftCardsValue,
        NumberOfCreditNotesValue,
        NumberOfXReport,
        NumberOfZReport,
        NumberOfTotalCreditSalesValue,
        NumberOfTotalNoneCreditSalesValue,
        NumberOfDeletedProductsValue,
        NumberOfCashWithdrawValue,
        NumberOfCashDepositValue,
        NumberOfPrefillVouchersValue
    }

    public enum EnumJournalEventText
    {
        JournalProductAddedToCart,
        JournalProductRemovedFromCart,
        JournalSalesReceipt,
        JournalReturnReceipt,
        JournalCopyReceipt,
        JournalProFormaReceipt,
        JournalOpenCashDrawer,
        JournalClearCart,
        JournalCustomerAddedToOrder,
        JournalCustomerRemovedFromOrder,
        JournalTakeAwayModeChanged,
        JournalGiftCardAddedToCart,
        JournalGiftCardRemovedFromCart,
        JournalGiftCardPriceChanged,
        JournalGiftCardQuantityChanged,
        JournalProductPriceChanged,
        JournalProductQuantityChanged,
        JournalProductDiscount,
        JournalOrderDiscount,
        JournalEmployeeLogin,
        JournalEmployeeLogout,
        JournalXReport,
        JournalZReport,
        JournalUpdatePos,
        JournalProductInserted,
        JournalProductUpdated,
        JournalSOHOrderParkedToTable,
        JournalSOHOrderFetchedFromTable,
        JournalSOHParkedOrderTableMoved,
        JournalSOHTablesMerged,
        JournalSOHTablesCleared,
        JournalCashPayment,
        JournalCardPayment,
        JournalCardManualPayment,
        JournalGiftCardPayment,
        JournalCreditNotesPayment,
        JournalCreditNotesGenerated,
        JournalInvoicePayment,
        JournalInvoiceReceipt,
        JournalNewHardwareRegistered,
        JournalPriceRuleDiscount,
        JournalCashTransaction,
        JournalCustomerGroupDiscount,
        JournalCustomPaymentMethod,
        JournalHoldOrderCleared,
        JournalPosStart,
        JournalPosShutDown,
        JournalExported,
        JournalCustomerVoucherPayment,
        JournalPrefillOfCustomerVoucher,
        JournalPrefillVoucherAddedToCart,
        JournalPrefillVoucherRemovedFromCart,
        JournalPrefillVoucherValueChanged,
        JournalTipsPayment,
        JournalTipsCashPayment,
        JournalTipsManualTerminalPayment,
        JournalTipsIntegratedTerminalPayment,
        JournalVippsPayment,
        JournalRegularPaymentScreen,
        JournalSplitByPersonsPaymentScreen,
        JournalSplitByProductsPaymentScreen,
        JournalQuickPayment,
        JournalHoldOrderPlaced,
        JournalHoldOrderFetched,
        JournalHoldOrderUpdated,
        JournalBackToTilesCommand,
        JournalVerifoneTPSTransactionSuccess,
        JournalVerifoneTPSTransactionFailure,
        JournalVerifoneTPSConnectionChanged,
        JournalVerifoneTPSTransactionStatusSuccess,
        JournalVerifoneTPSTransactionStatusFailure
    }

    public enum EnumTerminalStatus
    {
        Disabled,
        Initialized,
        Ready,
        Busy,
        Error
    }

    public enum EnumTerminalPrintingStatus
    {
        Idle,
        SuccessfulPrinting,
        FailurePrinting,
    }

    public enum EnumTerminalOperators
    {
        paypoint,
        baxi,
        verifone,
        paypointconnect,
        adyen,
        verifone_multipay
    }

    public enum WinMsg
    {
        /// <summary>
        /// The WM_CLOSE message is sent as a signal that a window or an application should terminate.
        /// </summary>
        WM_CLOSE = 0x0010,

        /// <summary>
        /// The WM_KEYDOWN message is posted to the window with the keyboard focus when a nonsystem key is pressed. A nonsystem key is a key that is pressed when the ALT key is not pressed.
        /// </summary>
        WM_KEYDOWN = 0x0100,

        /// <summary>
        /// Posted when the user presses the left mouse button while the cursor is in the client area of a window.
        /// If the mouse is not captured, the message is posted to the window beneath the cursor. Otherwise, the message is posted to the window that has captured the mouse.
        /// </summary>
        WM_LBUTTONDOWN = 0x0201,

        /// <summary>
        /// Posted when the user releases the left mouse button while the cursor is in the client area of a window.
        /// If the mouse is not captured, the message is posted to the window beneath the cursor. Otherwise, the message is posted to the window that has captured the mouse.
        /// </summary>
        WM_LBUTTONUP = 0x0202,

        /// <summary>
        /// The WM_MBUTTONDBLCLK message is posted when the user double-clicks the middle mouse button while the cursor is in the client area of a window.
        /// </summary>
        WM_MBUTTONDBLCLK = 0x0209,

        /// <summary>
        /// The WM_MBUTTONDOWN message is posted when the user presses the middle mouse button while the cursor is in the client area of a window.
        /// </summary>
        WM_MBUTTONDOWN = 0x0207,

        /// <summary>
        /// The WM_MBUTTONUP message is posted when the user releases the middle mouse button while the cursor is in the client area of a window.
        /// </summary>
        WM_MBUTTONUP = 0x0208,

        /// <summary>
        /// The WM_MOUSEHWHEEL message is sent to the focus window when the mouse's horizontal scroll wheel is tilted or rotated. The DefWindowProc
        /// function propagates the message to the window's parent. There should be no internal forwarding of the message, since DefWindowProc
        /// propagates it up the parent chain until it finds a window that processes it.
        /// </summary>
        WM_MOUSEHWHEEL = 0x020e,

        /// <summary>
        /// Posted to a window when the cursor moves. If the mouse is not captured, the message is posted to the window that contains the cursor.
        /// Otherwise, the message is posted to the window that has captured the mouse.
        /// </summary>
        WM_MOUSEMOVE = 0x0200,

        /// <summary>
        /// The WM_MOUSEWHEEL message is sent to the focus window when the mouse wheel is rotated. The DefWindowProc function propagates the message
        /// to the window's parent. There should be no internal forwarding of the message, since DefWindowProc propagates it up the parent chain
        /// until it finds a window that processes it.
        /// </summary>
        WM_MOUSEWHEEL = 0x020a,

        /// <summary>
        /// The WM_RBUTTONDBLCLK message is posted when the user double-clicks the right mouse button while the cursor is in the client area of a window.
        /// </summary>
        WM_RBUTTONDBLCLK = 0x0206,

        /// <summary>
        /// The WM_RBUTTONDOWN message is posted when the user presses the right mouse button while the cursor is in the client area of a window.
        /// </summary>
        WM_RBUTTONDOWN = 0x0204,

        /// <summary>
        /// The WM_RBUTTONUP message is posted when the user releases the right mouse button while the cursor is in the client area of a window.
        /// </summary>
        WM_RBUTTONUP = 0x0205,

        /// <summary>
        /// The WM_SYSKEYDOWN message is posted to the window with the keyboard focus when the user presses the F10 key (which activates the menu bar)
        /// or holds down the ALT key and then presses another key. It also occurs when no window currently has the keyboard focus; in this case, the
        /// WM_SYSKEYDOWN message is sent to the active window. The window that receives the message can distinguish between these two contexts by
        /// checking the context code in the lParam parameter.
        /// </summary>
        WM_SYSKEYDOWN = 0x0104,

        /// <summary>
        /// The WM_SYSKEYUP message is posted to the window with the keyboard focus when the user releases a key that was pressed while the ALT key
        /// was held down. It also occurs when no window currently has the keyboard focus; in this case, the WM_SYSKEYUP message is sent to the
        /// active window. The window that receives the message can distinguish between these two contexts by checking the context code in the lParam
        /// parameter.
        /// </summary>
        WM_SYSKEYUP = 0x0105,

        /// <summary>
        /// The WM_VSCROLL message is sent to a window when a scroll event occurs in the window's standard vertical scroll bar. This message is also
        /// sent to the owner of a vertical scroll bar control when a scroll event occurs in the control.
        /// </summary>
        WM_VSCROLL = 0x0115,

        /// <summary>
        /// Sent to the clipboard owner by a clipboard viewer window when the clipboard contains data in the CF_OWNERDISPLAY format and an event
        /// occurs in the clipboard viewer's vertical scroll bar. The owner should scroll the clipboard image and update the scroll bar values.
        /// </summary>
        WM_VSCROLLCLIPBOARD = 0x030A,

        /// <summary>
        /// The WM_WINDOWPOSCHANGED message is sent to a window whose size, position, or place in the Z order has changed as a result of a call to
        /// the SetWindowPos function or another window-management function.
        /// </summary>
        WM_WINDOWPOSCHANGED = 0x0047,

        /// <summary>
        /// The WM_WINDOWPOSCHANGING message is sent to a window whose size, position, or place in the Z order is about to change as a result of a
        /// call to the SetWindowPos function or another window-management function.
        /// </summary>
        WM_WINDOWPOSCHANGING = 0x0046,

        /// <summary>
        /// An application sends the WM_WININICHANGE message to all top-level windows after making a change to the WIN.INI file. The SystemParametersInfo
        /// function sends this message after an application uses the function to change a setting in WIN.INI.
        /// </summary>
        /// <remarks>
        /// Note  The WM_WININICHANGE message is provided only for compatibility with Windows version 3.1. Applications should use
        /// WM_SETTINGSCHANGE.
        /// </remarks>
        WM_WININICHANGE = 0x001A,

        /// <summary>
        /// The WM_XBUTTONDBLCLK message is posted when the user double-clicks the first or second X button while the cursor is in the client area
        /// of a window.
        /// </summary>
        WM_XBUTTONDBLCLK = 0x020D,

        /// <summary>
        /// The WM_XBUTTONDOWN message is posted when the user presses the first or second X button while the cursor is in the client area of a window.
        /// </summary>
        WM_XBUTTONDOWN = 0x020B,

        /// <summary>
        /// The WM_XBUTTONUP message is posted when the user releases the first or second X button while the cursor is in the client area of a window.
        /// </summary>
        WM_XBUTTONUP = 0x020C
    }
}
