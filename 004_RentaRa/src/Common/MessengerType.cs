/*
 * Kinds of messages; none is the zero value, and each later member counts up by one in the order
 * it is declared.
 */
using RentaRa.Model;

namespace RentaRa.Common
{
    public enum MessengerType
    {
        none,
        bambora,
        loadURL,
        cashDrawerTimer,
        afterOpenCashDrawer,
        loadURL2,
        multiInstance,
        DisplayWeightMachine,
        DisplayWeightMachine_Ingredient,
        keyboard,
        BarCode,
        hideLoader
    }
}
