/*
 * A WPF control with three bindable dependency properties: a rooms view model, a template for each
 * room item and a command for changing rooms. The CLR properties only wrap GetValue and SetValue,
 * so the control holds these values without acting on them itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RentaRa.BoardManagement.ViewModels;

namespace RentaRa.BoardManagement.Controls
{
    public class RoomsControl : Control
    {
        /// <summary>
        /// Registered as "RoomsViewData" with a null default; the name must match the CLR property
        /// for bindings to resolve it.
        /// </summary>
        public static readonly DependencyProperty RoomsViewDataProperty = DependencyProperty.Register(
            "RoomsViewData", typeof (RoomsViewModel), typeof (RoomsControl), new PropertyMetadata(default(RoomsViewModel)));

        public RoomsViewModel RoomsViewData
        {
            get { return (RoomsViewModel) GetValue(RoomsViewDataProperty); }
            set { SetValue(RoomsViewDataProperty, value); }
        }

        public static readonly DependencyProperty RoomItemTemplateProperty = DependencyProperty.Register(
            "RoomItemTemplate", typeof (DataTemplate), typeof (RoomsControl), new PropertyMetadata(default(DataTemplate)));

        public DataTemplate RoomItemTemplate
        {
            get { return (DataTemplate) GetValue(RoomItemTemplateProperty); }
            set { SetValue(RoomItemTemplateProperty, value); }
        }

        /// <summary>
        /// Defaults to null; nothing in this class invokes it.
        /// </summary>
        public static readonly DependencyProperty RoomChangeCommandProperty = DependencyProperty.Register(
            "RoomChangeCommand", typeof (ICommand), typeof (RoomsControl), new PropertyMetadata(default(ICommand)));

        public ICommand RoomChangeCommand
        {
            get { return (ICommand) GetValue(RoomChangeCommandProperty); }
            set { SetValue(RoomChangeCommandProperty, value); }
        }
    }
}
