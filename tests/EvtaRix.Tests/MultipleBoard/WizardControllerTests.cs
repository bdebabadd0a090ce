/*
 * Drives a two-page wizard through its controller using a fake page whose Done flag decides
 * whether Next and Finish are allowed. It checks that the controller stays on the current page
 * when that page refuses, that a page is loaded each time it is reached, and that the first and
 * last pages bound Back and Next.
 */
using System.Collections.Generic;
using JPGui.CustomUC.MultipleBoard;
using Xunit;

namespace EvtaRix.Tests.MultipleBoard
{
    /// <summary>
    /// Back / Next / Finish of the multi-board wizard; each page may refuse to move on.
    /// </summary>
    public class WizardControllerTests
    {
        /// <summary>
        /// Next and Finish succeed only once Done is set, Back always succeeds, and Loaded counts
        /// how often the controller has shown the page.
        /// </summary>
        private class Page : IWizardWindow
        {
            public bool Done;
            public int Loaded;

            public void OnWizardLoaded() { Loaded++; }
            public bool MoveNextPage() { return Done; }
            public bool MovePrevPage() { return true; }
            public bool FinishPage() { return Done; }
        }

        [Fact]
        public void PagesMoveOnOnlyWhenTheirStepIsDone()
        {
            List<Page> pages = new List<Page> { new Page(), new Page() };
            WizardController wizard = new WizardController();
            wizard.AddPage(pages[0], "first");
            wizard.AddPage(pages[1], "last");

            // The first page is not done, so Next returns null and the wizard stays put, and
            // Finish is refused as well.
            Assert.Null(wizard.GoNextPage());
            Assert.False(wizard.FinishPage());
            pages[0].Done = true;
            Assert.Same(pages[1], wizard.GoNextPage());
            Assert.Equal(1, pages[1].Loaded);
            Assert.True(wizard.IsLastPage());
            // The last page is not done yet, so both Next and Finish refuse here.
            Assert.Null(wizard.GoNextPage());
            Assert.False(wizard.FinishPage());

            Assert.Same(pages[0], wizard.GoPrevPage());
            // Adding pages did not load them: the first page's count reaches 1 only now that Back
            // has shown it.
            Assert.Equal(1, pages[0].Loaded);
            Assert.True(wizard.IsFirstPage());
            Assert.Null(wizard.GoPrevPage());

            // The first page is still done, so this returns to the last page, whose Finish
            // succeeds once its own step is done.
            wizard.GoNextPage();
            pages[1].Done = true;
            Assert.True(wizard.FinishPage());
        }
    }
}
