/*
 * Offers a choice between two multi-board template kinds. Each button handler first writes its
 * kind to the shared generator's Type and then raises TemplateSelected with that same value. A
 * listener can therefore read the choice either from the argument or from the generator. The
 * captions are localized when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Resources;

namespace JPGui.CustomUC.MultipleBoard
{
    /// <summary>
    /// Interaction logic for SelectTemplate.xaml
    /// </summary>
    public partial class SelectTemplate : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// This is a public delegate field rather than an event, so assigning to it with = replaces
        /// any earlier handler.
        /// </summary>
        public TemplateSelectedHandler TemplateSelected;

        public delegate void TemplateSelectedHandler(MultiBoardGenerator.TemplateType type);

        private MultiBoardGenerator _generator;

        public SelectTemplate(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
        }

        private void onButtonClick_SingleCadTemplate(object sender, RoutedEventArgs e)
        {
            _generator.Type = MultiBoardGenerator.TemplateType.SingleCad;
            TemplateSelected(_generator.Type);
        }
        private void onButtonClick_ManualSingleCadTemplate(object sender, RoutedEventArgs e)
        {
            _generator.Type = MultiBoardGenerator.TemplateType.ManualSingleCad;
            TemplateSelected(_generator.Type);
        }

        /// <summary>
        /// Loads the captions from the resource set named by LanguageSetting.StrLanguage, looked up
        /// in MainWindow's assembly. When no language is set, the captions written in the markup
        /// stay as they are.
        /// </summary>
        private void Set_Language()
        {
            if ((LanguageSetting.StrLanguage != null))
            {
                ResourceManager rm;
                rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                this.GBHeader.Text = rm.GetString("SelTemp_GB_Header");
                this.SingleCAD.Text = rm.GetString("SelTemp_Btn_SingCad");
                this.MultipleCAD.Text = rm.GetString("SelTemp_Btn_MultCad");

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }
    }
}
