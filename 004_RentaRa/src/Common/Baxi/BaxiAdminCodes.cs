/*
 * Administrative command codes stored as short, so each value fits in 16 bits; ADM_NONE is zero
 * and every other member has an explicitly assigned hex value.
 */
namespace RentaRa.Common.Baxi
{
    public enum BaxiAdminCodes : short
    {
        ADM_NONE = 0,
        ADM_RECONCILLIATION = 0x3130,
        ADM_KLAR = 0x3131,
        ADM_CANCEL = 0x3132,
        ADM_REVERSAL = 0x3134,
        ADM_BALANCE = 0x3135,
        ADM_PRINT_X_REPORT = 0x3136,
        ADM_PRINT_Z_REPORT = 0x3137,
        ADM_START_OFFL_SEND = 0x3138,
        ADM_PRINT_EOT = 0x313A,
        ADM_FINISH_DLG = 0x313B,
        ADM_PRINT_LFTR = 0x313C,
        ADM_GETLFTR = 0x313D,
        ADM_SOFTWARE_DOWNLOAD = 0x313E,
        ADM_START_DATASET_DOWNLOAD = 0x313F
    }
}
