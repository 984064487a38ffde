/*
 * A WPF control whose settings are held as dependency properties: a board view model as its data
 * source, several templates, two click commands and a flag for choosing a template. Each CLR
 * property only reads or writes its registered dependency property, so values set in XAML, through
 * a binding or in code all go to the same store. SelectedTemplate is worked out on each read from
 * IsCustomDesign and two of the templates. It is not a dependency property and raises no change
 * notice, so a binding to it is not told when the flag or either template changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RentaRa.BoardManagement.ViewModels;

namespace RentaRa.BoardManagement.Controls
{
    public class BoardsControl : Control
    {
        /// <summary>
        /// Registered as "DataSource" with a null default; the registered name must match the CLR
        /// property name for XAML and bindings to find it.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof (BoardsViewModel), typeof (BoardsControl), new PropertyMetadata(default(BoardsViewModel)));

        public BoardsViewModel DataSource
        {
            get { return (BoardsViewModel) GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        
        public bool IsCustomDesign
        {
            get { return (bool) GetValue(IsCustomDesignProperty); }
            set { SetValue(IsCustomDesignProperty, value); }
        }

        /// <summary>
        /// The default of false makes SelectedTemplate return DefaultTemplate until this is set to
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsCustomDesignProperty = DependencyProperty.Register(
            "IsCustomDesign", typeof(bool), typeof(BoardsControl), new PropertyMetadata(false));

        /// <summary>
        /// Kept apart from DefaultTemplate; SelectedTemplate never reads this one.
        /// </summary>
        public static readonly DependencyProperty DefaultItemTemplateProperty = DependencyProperty.Register(
            "DefaultItemTemplate", typeof (DataTemplate), typeof (BoardsControl), new PropertyMetadata(default(DataTemplate)));

        public DataTemplate DefaultItemTemplate
        {
            get { return (DataTemplate) GetValue(DefaultItemTemplateProperty); }
            set { SetValue(DefaultItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty CustomTemplateProperty = DependencyProperty.Register(
            "CustomTemplate", typeof (DataTemplate), typeof (BoardsControl), new PropertyMetadata(default(DataTemplate)));

        public DataTemplate CustomTemplate
        {
            get { return (DataTemplate) GetValue(CustomTemplateProperty); }
            set { SetValue(CustomTemplateProperty, value); }
        }

        public static readonly DependencyProperty DefaultTemplateProperty = DependencyProperty.Register(
            "DefaultTemplate", typeof (DataTemplate), typeof (BoardsControl), new PropertyMetadata(default(DataTemplate)));

        public DataTemplate DefaultTemplate
        {
            get { return (DataTemplate) GetValue(DefaultTemplateProperty); }
            set { SetValue(DefaultTemplateProperty, value); }
        }

        /// <summary>
        /// Defaults to null; this class only stores the command and never executes it.
        /// </summary>
        public static readonly DependencyProperty RegularClickCommandProperty = DependencyProperty.Register(
            "RegularClickCommand", typeof (ICommand), typeof (BoardsControl), new PropertyMetadata(default(ICommand)));

        public ICommand RegularClickCommand
        {
            get { return (ICommand) GetValue(RegularClickCommandProperty); }
            set { SetValue(RegularClickCommandProperty, value); }
        }

        /// <summary>
        /// Also defaults to null and is only stored here, like RegularClickCommand.
        /// </summary>
        public static readonly DependencyProperty AlternativeClickCommandProperty = DependencyProperty.Register(
            "AlternativeClickCommand", typeof (ICommand), typeof (BoardsControl), new PropertyMetadata(default(ICommand)));

        public ICommand AlternativeClickCommand
        {
            get { return (ICommand) GetValue(AlternativeClickCommandProperty); }
            set { SetValue(AlternativeClickCommandProperty, value); }
        }

        /// <summary>
        /// Example: with IsCustomDesign true it returns CustomTemplate even if that is null; with
        /// false it returns DefaultTemplate.
        /// </summary>
        public DataTemplate SelectedTemplate
        {
            get { return IsCustomDesign ? CustomTemplate : DefaultTemplate; }
        }
    }
}
