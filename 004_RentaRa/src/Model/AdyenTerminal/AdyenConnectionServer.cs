using Adyen;
using Adyen.Service;
using Adyen.Service.Exception;
using Newtonsoft.Json.Linq;
using RentaRa.Common;
using RentaRa.Controls;
using RentaRa.Enums;
using RentaRa.Services.POS;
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
