namespace RentaRa.ViewModel
{
    /// <summary>
    /// Creates the view models of the program, one instance each that every screen shares (the Locator resource of App.xaml;
    /// the code also makes its own ViewModelLocator and reaches the same instances).
    /// Each view model joins here when it comes into the build.
    /// </summary>
    public class ViewModelLocator
    {
    }
}
