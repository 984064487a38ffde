// Stands in for WPFSpark.ToggleSwitch of the WPFSpark control library, which no registry here serves. As there, the
// switch is a ToggleButton: SettingsView places two of them and the on/off state is its IsChecked.
using System.Windows.Controls.Primitives;

namespace WPFSpark
{
    public class ToggleSwitch : ToggleButton
    {
    }
}
