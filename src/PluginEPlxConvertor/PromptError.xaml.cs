/*
 * Error prompt window whose constructor only loads the content defined in its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PluginEPlxConvertor
{
    public partial class PromptError
    {
        public PromptError()
        {
            InitializeComponent();
        }
    }
}
