/*
 * Steps through an ordered list of wizard pages, shown in the order AddPage was called. Before
 * each move the current page can veto it, and the page that becomes current is told to refresh
 * itself. Navigation returns null at either end of the list and also when a page refuses, so
 * callers keep showing the current page in both cases.
 */
using System.Collections.Generic;

namespace JPGui.CustomUC.MultipleBoard
{
    public class WizardController
    {
        #region Private Members
        private List<string> _pageName;
        private List<IWizardWindow> _wizardPages;
        /// <summary>
        /// Index of the current page. It stays 0 when no pages exist, so GetCurrentPage needs at
        /// least one page added first.
        /// </summary>
        private int _curIndex;
        #endregion

        #region Constructor

        public WizardController()
        {
            _wizardPages = new List<IWizardWindow>();
            _pageName = new List<string>();
            _curIndex = 0;
        }
        #endregion

        public void AddPage(IWizardWindow page, string name)
        {
            _wizardPages.Add(page);
            _pageName.Add(name);
        }

        public IWizardWindow GoNextPage()
        {
            if (_curIndex < _wizardPages.Count - 1)
            {
                if (_wizardPages[_curIndex].MoveNextPage())
                {
                    ++_curIndex;
                    // The index moves before OnWizardLoaded runs, so the page being entered is the
                    // one that loads. Going back also reloads the earlier page.
                    _wizardPages[_curIndex].OnWizardLoaded();
                    return _wizardPages[_curIndex];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public IWizardWindow GoPrevPage()
        {
            if (_curIndex > 0)
            {
                if (_wizardPages[_curIndex].MovePrevPage())
                {
                    --_curIndex;
                    _wizardPages[_curIndex].OnWizardLoaded();
                    return _wizardPages[_curIndex];
                }
                else
                {
                    return null; 
                }
            }
            else
            {
                return null;
            }
        }

        public bool FinishPage()
        {
            // Short-circuits: the last page's FinishPage is asked only when that page is current.
            // With no pages the result is false without indexing the list.
            return(_curIndex == _wizardPages.Count - 1 && _wizardPages[_curIndex].FinishPage());
        }

        public IWizardWindow GetCurrentPage()
        {
            return _wizardPages[_curIndex];
        }

        public bool IsFirstPage()
        {
            // With no pages added this still returns true, because the index is 0.
            if (_wizardPages != null)
            {
                if (_curIndex == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool IsLastPage()
        {
            if (_wizardPages != null)
            {
                if (_curIndex == _wizardPages.Count - 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
