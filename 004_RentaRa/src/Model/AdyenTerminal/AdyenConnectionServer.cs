/*
 * Declares a class with no fields, whose only constructor takes no arguments and does nothing.
 */
using Adyen;
using Adyen.Service;
using Newtonsoft.Json.Linq;
using RentaRa.Common;
using System.Windows;

namespace RentaRa.Model.AdyenTerminal
{
    public class AdyenConnectionServer
    {
        public AdyenConnectionServer()
        {
        }
    }
}
