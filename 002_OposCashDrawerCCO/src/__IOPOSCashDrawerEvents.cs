namespace OposCashDrawer_CCO
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;

	/// <summary>
	/// OnStatusUpdate Event delegate.
	/// Fires when device has new status information.
	/// </summary>
	/// <param name="Data"> data. </param>
	[ComVisible(false)]
	public delegate void _IOPOSCashDrawerEvents_StatusUpdateEventEventHandler([In] Int32 Data);

	/// <summary>
	/// NET definition of eventset IOPOSCashDrawerEvents.
	/// </summary>
	[ComImport()]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
	[System.Runtime.InteropServices.GuidAttribute("CCB90043-B81E-11D2-AB74-0040054C3719")]
	[System.Runtime.InteropServices.InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IOPOSCashDrawerEvents
	{
		/// <summary>
		/// OnDirectIOEvent Event handler.
		/// Implement this function to process this event.
		/// </summary>
		/// <param name="EventNumber"> event number. </param>
		/// <param name="pData"> data. </param>
		/// <param name="pString"> string. </param>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[System.Runtime.InteropServices.DispId(2)]
		void DirectIOEvent([System.Runtime.InteropServices.In] Int32 EventNumber, [In,Out] ref Int32 pData, [In,Out] [MarshalAs(UnmanagedType.BStr)] ref String pString);
		
		/// <summary>
		/// OnStatusUpdate Event handler.
		/// Implement this function to process this event.
		/// </summary>
		/// <param name="Data"> data. </param>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[System.Runtime.InteropServices.DispId(5)]
		void StatusUpdateEvent([System.Runtime.InteropServices.In] Int32 Data);

	}
}
