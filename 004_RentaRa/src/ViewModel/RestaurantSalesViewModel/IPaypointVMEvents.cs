using System.Windows;
using CommonEntities;
using CommonEntities.Model;
using CommonEntities.RabbitMQ;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRa.CustomWindow;
using RentaRa.Entity;
using RentaRa.IView;
using RentaRa.Print;
using RentaRa.Properties;
using RentaRa.Resources.Classes.Implemented;
using RentaRa.ViewModel.RestaurantSalesViewModel.TableOrder;
using RentaRa.ViewModel.RestaurantSalesViewModel.User;
using RentaRa.Views;
using BriraDor;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public interface ILineNumbered
    {
        int? LineNumber { get; set; }
    }

    public delegate void PaypointEventHandler(object sender, PaypointEventArgs e);
}
