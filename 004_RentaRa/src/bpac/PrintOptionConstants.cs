namespace bpac {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// <para>
    /// The PrintOptionConstants enumeration.
    /// </para>
    /// </summary>
    [TypeIdentifierAttribute("90359d74-b7d9-467f-b938-3883f4cab582", "bpac.PrintOptionConstants")]
    public enum PrintOptionConstants {
        
        /// <summary>
        /// <para>No flags specified. An associated value is 0.</para>
        /// </summary>
        bpoDefault = 0,
        
        /// <summary>
        /// <para>Autocut execution.</para>
        /// </summary>
        bpoAutoCut = 1,
        
        /// <summary>
        /// <para>Cutpause execution.</para>
        /// </summary>
        bpoCutPause = 2,
        
        /// <summary>
        /// <para>Cutmark execution.</para>
        /// </summary>
        bpoCutMark = 2,
        
        /// <summary>
        /// <para>Mirroring setup.</para>
        /// </summary>
        bpoMirroring = 4,
        
        /// <summary>
        /// <para>Color print setup.</para>
        /// </summary>
        bpoColor = 8,
        
        /// <summary>
        /// <para>Stamp printing setup.</para>
        /// </summary>
        bpoStamp = 128,
        
        /// <summary>
        /// <para>Half cut execution.</para>
        /// </summary>
        bpoHalfCut = 512,
        
        /// <summary>
        /// <para>ChainPrint setup.</para>
        /// </summary>
        bpoChainPrint = 1024,
        
        /// <summary>
        /// <para>Tail cut execution.</para>
        /// </summary>
        bpoTailCut = 2048,
        
        /// <summary>
        /// <para>Print quality priority setup.</para>
        /// </summary>
        bpoQuality = 65536,
        
        /// <summary>
        /// <para>Special tape execution.</para>
        /// </summary>
        bpoSpecialTape = 524288,
        
        /// <summary>
        /// <para>Print speed priority setup.</para>
        /// </summary>
        bpoHighSpeed = 16777216,
        
        /// <summary>
        /// <para>Resolution priority setup.</para>
        /// </summary>
        bpoHighResolution = 33554432,
        
        /// <summary>
        /// <para>Cut at end setup.</para>
        /// </summary>
        bpoCutAtEnd = 67108864,
        
        /// <summary>
        /// <para>Monochrome printing setup.</para>
        /// </summary>
        bpoMono = 268435456,
        
        /// <summary>
        /// <para>Nocut execution.</para>
        /// </summary>
        bpoNoCut = 268435456,
        
        /// <summary>
        /// <para>Id label setup.</para>
        /// </summary>
        bpoIdLabel = 268435456,
        
        /// <summary>
        /// <para>RFID execution.</para>
        /// </summary>
        bpoRfid = 536870912,
        
        /// <summary>
        /// <para>Continuing printing setup.</para>
        /// </summary>
        bpoContinue = 1073741824,
    }
}
