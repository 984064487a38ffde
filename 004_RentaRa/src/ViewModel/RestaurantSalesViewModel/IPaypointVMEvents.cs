/*
 * Declares a contract for items with an optional line number, and the handler signature for
 * paypoint events.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRa.Print;
using RentaRa.Views;
using BriraDor;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public interface ILineNumbered
    {
        /// <summary>
        /// Nullable, so an implementer can report that no number is assigned.
        /// </summary>
        int? LineNumber { get; set; }
    }

    public delegate void PaypointEventHandler(object sender, PaypointEventArgs e);
}
