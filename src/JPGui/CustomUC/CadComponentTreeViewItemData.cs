using System.Collections.Generic;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Builds the items of the CAD tree from a program's components.
    /// </summary>
    public static class CadComponentTreeViewItemData
    {
        /// <summary>
        /// One category per part number, in the order the part numbers first appear; each holds
        /// the reference designators of its components in component order.
        /// </summary>
        public static List<CadComponentCategories> getCategories(List<PlxComponentViewModel> components)
        {
            List<CadComponentCategories> categories = new List<CadComponentCategories>();
            Dictionary<string, CadComponentCategories> byPartNumber = new Dictionary<string, CadComponentCategories>();
            foreach (PlxComponentViewModel component in components)
            {
                string partNumber = component.PartNumber ?? string.Empty;
                CadComponentCategories category;
                if (!byPartNumber.TryGetValue(partNumber, out category))
                {
                    category = new CadComponentCategories(partNumber);
                    byPartNumber.Add(partNumber, category);
                    categories.Add(category);
                }
                category.RefDes.Add(new CadComponentRefDesViewModel(component));
            }
            return categories;
        }
    }
}
