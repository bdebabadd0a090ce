/*
 * Code-behind for a WPF window that only loads its XAML layout.
 */
using System.Windows;

namespace TelviVio
{
    public partial class PromptError : Window
    {
        public PromptError()
        {
            // Without this call, the window shows none of its declared controls.
            InitializeComponent();
        }
    }
}
