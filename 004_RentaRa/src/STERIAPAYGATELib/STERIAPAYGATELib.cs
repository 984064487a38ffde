/*
 * Declares two parameterless void handler delegates for the library's gate events.
 */
namespace STERIAPAYGATELib {
    
    
    /// <summary>
    /// TypeIdentifier pairs a type-library GUID with a full type name, letting the runtime treat
    /// this delegate as equivalent to the matching embedded COM type.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("9c853992-4511-4a65-b5f5-4ba36eba9505", "STERIAPAYGATELib._IGateEvents_OnSteriaGetEventHandler")]
    public delegate void _IGateEvents_OnSteriaGetEventHandler();
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("9c853992-4511-4a65-b5f5-4ba36eba9505", "STERIAPAYGATELib._IGateEvents_OnSteriaResultEventHandler")]
    public delegate void _IGateEvents_OnSteriaResultEventHandler();
}
