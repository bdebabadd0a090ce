/*
 * Checks the CAD component tree. getCategories groups view models of placed components into one
 * category per part number, and CadComponentTreeViewModel searches those categories by reference
 * designator. Each run of SearchCommand selects the next component carrying the searched text and
 * expands the category that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRix.DataLayer;
using JPBusinessLayerM.Plx;
using JPGui.CustomUC;
using Xunit;

namespace EvtaRix.Tests.CadVisualizer
{
    public class CadComponentTreeTests
    {
        /// <summary>
        /// Two boards of R1 (P1), C1 (P2), R2 (P1).
        /// </summary>
        private static List<PlxComponentViewModel> NewComponents()
        {
            // Indexes 0 to 2 are board 1 and indexes 3 to 5 are board 2, each in the order R1, C1,
            // R2.
            List<PlxComponentViewModel> components = new List<PlxComponentViewModel>();
            for (int b = 1; b <= 2; b++)
            {
                foreach (string[] part in new[] { new[] { "R1", "P1" }, new[] { "C1", "P2" }, new[] { "R2", "P1" } })
                {
                    Component component = new Component { ReferenceDesignator = part[0], PartNumber = part[1] };
                    components.Add(new PlxComponentViewModel(new PlxComponent { Component = component }) { BoardId = b });
                }
            }
            return components;
        }

        [Fact]
        public void TreeGroupsComponentsByPartNumber()
        {
            List<PlxComponentViewModel> components = NewComponents();

            List<CadComponentCategories> categories = CadComponentTreeViewItemData.getCategories(components);

            // Categories follow the order in which their part numbers first appear. Within a
            // category, components keep list order across boards, so P1 holds components 0, 2, 3
            // and 5.
            Assert.Equal(new[] { "P1", "P2" }, categories.Select(c => c.Name));
            Assert.Equal(new[] { "R1", "R2", "R1", "R2" }, categories[0].RefDes.Select(r => r.RefDesName));
            Assert.Equal(new[] { components[1], components[4] }, categories[1].RefDes.Select(r => r.Component));
        }

        [Fact]
        public void SearchSelectsEachComponentCarryingTheRefDesInTurn()
        {
            List<PlxComponentViewModel> components = NewComponents();
            List<CadComponentCategories> categories = CadComponentTreeViewItemData.getCategories(components);
            CadComponentTreeViewModel tree = new CadComponentTreeViewModel(categories, components);
            // These are the R2 of board 1 and the R2 of board 2, the second and fourth entries of
            // P1.
            CadComponentRefDesViewModel[] r2 = { categories[0].RefDes[1], categories[0].RefDes[3] };

            tree.SearchText = "R2";
            tree.SearchCommand.Execute(null);
            Assert.True(categories[0].IsExpanded);
            Assert.True(r2[0].IsSelected);
            Assert.False(categories[1].IsExpanded);

            // The tree deselects the found item when the next one is selected.
            r2[0].IsSelected = false;
            // A second run moves past board 1's R2 to board 2's, and only that one is selected.
            tree.SearchCommand.Execute(null);
            Assert.Equal(new[] { r2[1] }, categories.SelectMany(c => c.RefDes).Where(r => r.IsSelected));

            // A refdes nothing carries selects nothing more.
            tree.SearchText = "X9";
            tree.SearchCommand.Execute(null);
            Assert.Equal(new[] { r2[1] }, categories.SelectMany(c => c.RefDes).Where(r => r.IsSelected));
        }
    }
}
