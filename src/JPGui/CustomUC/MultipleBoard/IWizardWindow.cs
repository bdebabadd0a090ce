/*
 * Declares a load callback and three navigation steps, each returning bool.
 */
namespace JPGui.CustomUC.MultipleBoard
{
    public interface IWizardWindow
    {
        void OnWizardLoaded();
        bool MoveNextPage();
        bool MovePrevPage();
        bool FinishPage();
    }
}
