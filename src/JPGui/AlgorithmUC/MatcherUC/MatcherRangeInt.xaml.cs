/*
 * Builds the XAML-defined view and binds it to the caller's PropertyViewModel as its data context;
 * the ref parameter is only read, never reassigned.
 */
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Library.Matcher;

namespace JPGui.AlgorithmUC.MatcherUC
{
    /// <summary>
    /// Interaction logic for MatcherRangeInt.xaml
    /// </summary>
    public partial class MatcherRangeInt : UserControl
    {
        public MatcherRangeInt(ref PropertyViewModel propertyViewModel)
        {
            InitializeComponent();
            this.DataContext = propertyViewModel;
        }
    }
}
