using System;
using System.Collections.Generic;
using System.Windows.Input;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC
{
    /// <summary>
    /// The CAD tree: part number categories with their reference designators, and a search by
    /// reference designator that selects the found node and expands its category.
    /// </summary>
    public class CadComponentTreeViewModel
    {
        #region Private Members

        private readonly List<PlxComponentViewModel> _components;
        private readonly Dictionary<PlxComponentViewModel, CadComponentRefDesViewModel> _refDesOf;
        private readonly Dictionary<CadComponentRefDesViewModel, CadComponentCategories> _categoryOf;

        // Matches of the last searched text and the one selected last, so searching the same
        // text again moves on to the next component carrying it (e.g. R1 on the next board).
        private string _searchedText;
        private List<CadComponentRefDesViewModel> _matches;
        private int _matchIndex;

        #endregion

        public CadComponentTreeViewModel(List<CadComponentCategories> categories, List<PlxComponentViewModel> components)
        {
            Categories = categories;
            _components = components;
            _refDesOf = new Dictionary<PlxComponentViewModel, CadComponentRefDesViewModel>();
            _categoryOf = new Dictionary<CadComponentRefDesViewModel, CadComponentCategories>();
            foreach (CadComponentCategories category in categories)
            {
                foreach (CadComponentRefDesViewModel refDes in category.RefDes)
                {
                    _refDesOf[refDes.Component] = refDes;
                    _categoryOf[refDes] = category;
                }
            }
            SearchCommand = new SearchRefDesCommand(this);
        }

        #region Public Properties

        public List<CadComponentCategories> Categories { get; private set; }

        /// <summary>
        /// The reference designator to search for, bound to the search box.
        /// </summary>
        public string SearchText { get; set; }

        public ICommand SearchCommand { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Selects the nodes of these components and expands their categories, so the tree
        /// follows a selection made on the drawing or in the grid.
        /// </summary>
        public void Select(List<PlxComponentViewModel> components)
        {
            foreach (PlxComponentViewModel component in components)
            {
                CadComponentRefDesViewModel refDes;
                if (_refDesOf.TryGetValue(component, out refDes))
                {
                    _Select(refDes);
                }
            }
        }

        #endregion

        #region Private Methods

        private void _Select(CadComponentRefDesViewModel refDes)
        {
            _categoryOf[refDes].IsExpanded = true;
            refDes.IsSelected = true;
        }

        private void _PerformSearch()
        {
            if (_matches == null || _searchedText != SearchText)
            {
                _searchedText = SearchText;
                _matches = new List<CadComponentRefDesViewModel>();
                _matchIndex = -1;
                foreach (PlxComponentViewModel component in _components)
                {
                    CadComponentRefDesViewModel refDes;
                    if (component.Contain(SearchText) && _refDesOf.TryGetValue(component, out refDes))
                    {
                        _matches.Add(refDes);
                    }
                }
            }
            if (_matches.Count == 0)
            {
                return;
            }
            _matchIndex = (_matchIndex + 1) % _matches.Count;
            _Select(_matches[_matchIndex]);
        }

        #endregion

        private class SearchRefDesCommand : ICommand
        {
            private readonly CadComponentTreeViewModel _viewModel;

            public SearchRefDesCommand(CadComponentTreeViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            // The search can always run; the event is never raised.
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _viewModel._PerformSearch();
            }
        }
    }
}
