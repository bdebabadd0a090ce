/*
 * Hosts a multi-board wizard that first shows a template picker, then builds a page sequence for
 * the chosen template and steps through it with Back, Next and Finish. One MultiBoardGenerator is
 * created in the constructor and handed to every page, so data entered on one page reaches later
 * pages and survives a restart of the wizard. The WizardController holds the page order and
 * current position, and the buttons are recomputed from it after each move.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace JPGui.CustomUC.MultipleBoard
{
	public partial class HostWindow : UserControl
	{
		private WizardController _wizardController;
		private MultiBoardGenerator _generator;

		public HostWindow()
		{
			this.InitializeComponent();
			_generator = new MultiBoardGenerator();
			_wizardController = new WizardController();
			// The picker also receives the shared generator, and its TemplateSelected event is
			// what starts a wizard.
			var templateWizard = new SelectTemplate(_generator);
			templateWizard.TemplateSelected += _TemplateSelected;
			this.ContentControl_UC.Content = templateWizard;
		}

		private void Set_Language()
		{
			// Without a language set, the button captions defined in XAML stay; resources are
			// looked up in the assembly that contains MainWindow.
			if (LanguageSetting.StrLanguage != null)
			{
				var rsxm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
				Button_Back.Content = rsxm.GetString("HostWin_Btn_Back");
				Button_Next.Content = rsxm.GetString("HostWin_Btn_Next");
				Button_Finish.Content = rsxm.GetString("HostWin_Btn_Finish");
			}
		}

		private void _TemplateSelected(MultiBoardGenerator.TemplateType type)
		{
			switch (type)
			{
				case MultiBoardGenerator.TemplateType.SingleCad:
					// A fresh controller per selection discards pages from any earlier run, and
					// pages are shown in the order they are added.
					this._wizardController = new WizardController();
					this._wizardController.AddPage(new SingleCad.ImportCad(this._generator), "SingleCad_ImportCad");
					this._wizardController.AddPage(new SingleCad.RowColumn(this._generator), "SingleCad_RowColumn");
					this._wizardController.AddPage(new SingleCad.GantryMapping(this._generator), "SingleCad_GantryMapping");
					this._wizardController.AddPage(new SingleCad.FiducialAdding(this._generator), "SingleCad_FiducialAdding");
					this._wizardController.AddPage(new SingleCad.FinalPreview(this._generator), "SingleCad_FinalPreview");
					this.ContentControl_UC.Content = this._wizardController.GetCurrentPage();
					this.StackPanel_WizardControl.Visibility = Visibility.Visible;
					break;
				case MultiBoardGenerator.TemplateType.ManualSingleCad:
					this._wizardController = new WizardController();
					this._wizardController.AddPage(new ManualSingleCad.ImportCad(this._generator), "ManualSingleCad_ImportCad");
					this._wizardController.AddPage(new ManualSingleCad.SeedBoard(this._generator), "ManualSingleCad_SeedBoard");
					// The manual flow reuses the SingleCad fiducial and preview pages after its
					// own two pages.
					this._wizardController.AddPage(new SingleCad.FiducialAdding(this._generator), "SingleCad_FiducialAdding");
					this._wizardController.AddPage(new SingleCad.FinalPreview(this._generator), "SingleCad_FinalPreview");
					this.ContentControl_UC.Content = this._wizardController.GetCurrentPage();
					this.StackPanel_WizardControl.Visibility = Visibility.Visible;
					break;
				// An unknown type leaves the current controller and content unchanged, but the
				// buttons are still recomputed from that controller.
				default:break;
			}
			this._InvalidateWizardButton();
		}

		private void _InvalidateWizardButton()
		{
			// First page is tested before last, so a one-page wizard gets the first-page state
			// with Finish disabled.
			if (this._wizardController.IsFirstPage())
			{
				this.Button_Finish.IsEnabled = false;
				this.Button_Back.IsEnabled = false;
				this.Button_Next.IsEnabled = true;
			}
			else if (this._wizardController.IsLastPage())
			{
				this.Button_Finish.IsEnabled = true;
				this.Button_Next.IsEnabled = false;
				this.Button_Back.IsEnabled = true;
			}
			else
			{
				this.Button_Finish.IsEnabled = false;
				this.Button_Next.IsEnabled = true;
				this.Button_Back.IsEnabled = true;
			}
		}

		private void _WizardBack()
		{
			// A null result means no move was made, so the content and the buttons are left as
			// they are.
			var window = this._wizardController.GoPrevPage();
			if (window != null)
			{
                this.ContentControl_UC.Content = window;
				this._InvalidateWizardButton();
			}
		}

		private void onButtonClick_Back(object sender, RoutedEventArgs e)
		{
			this._WizardBack();
		}

		private void _WizardNext()
		{
			var window = this._wizardController.GoNextPage();
			if (window != null)
			{
                this.ContentControl_UC.Content = window;
				this._InvalidateWizardButton();
			}
		}


        private void onButtonClick_Next(object sender, RoutedEventArgs e)
		{
			this._WizardNext();
		}

		private void onButtonClick_Finish(object sender, RoutedEventArgs e)
		{
			// The window resets only when the controller accepts finishing; the generator is kept,
			// so its state carries into the next run.
			if (this._wizardController.FinishPage())
			{
				this._wizardController = new WizardController();
				var templateWizard = new SelectTemplate(_generator);
				templateWizard.TemplateSelected += _TemplateSelected;
				this.ContentControl_UC.Content = templateWizard;

                // Hidden, unlike Collapsed, keeps the button panel's space in the layout.
                StackPanel_WizardControl.Visibility = Visibility.Hidden;

            }
		}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }
    }
}
