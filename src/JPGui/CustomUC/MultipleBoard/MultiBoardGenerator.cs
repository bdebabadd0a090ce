/*
 * Builds the sequence of three component-to-gantry pairs a user learns on a multi-board panel,
 * then fits an affine transform from them. GenerateSingleCadMapComponentSequence first loads
 * localized strings through Set_Language and seeds ComponentGantryMap with the caller's first
 * pair. It then looks for the same reference designator on the top-right and/or bottom-right
 * board, depending on Row and Column. Gantry positions are filled into the pairs elsewhere.
 * CalculateAffineMatrix then reads ComponentGantryMap back and fits AffineM from the three CAD
 * points to the three gantry points. PlxFile, Row and Column must be set before the sequence is
 * generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;
using JPBusinessLayerM.Plx;
using System.Windows;

using JPBusinessLayerM.Imaging;
using JPBusinessLayer.Imaging;
using JPBusinessLayerM;


namespace JPGui.CustomUC.MultipleBoard
{
    /// <summary>
    /// Builds the ordered list of component-to-gantry pairs for a multi-board panel and turns the
    /// three pairs into an affine transform from gantry to CAD coordinates.
    /// </summary>
    public class MultiBoardGenerator
    {
        /// <summary>
        /// Localized text loaded by Set_Language. Each field stays null until a language is set,
        /// and a null piece adds nothing when concatenated into a header.
        /// </summary>
        private string Step2;
        private string Step3;
        private string Step3_1;
        private string Error;
        private string message;
        private string Find;
        private string fromboard;

        public enum TemplateType { SingleCad, ManualSingleCad }
        public PlxFileParser PlxFile { get; set; }
        public TemplateType Type { get; set; }
        public AffineMatrix AffineM { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public double XPitch { get; set; }
        public double YPitch { get; set; }

        public int CadPosX { get; set; }
        public int CadPosY { get; set; }
        public int HomePosX { get; set; }
        public int HomePosY { get; set; }
        public List<ComponentGantryPair> ComponentGantryMap { get; set; }

        /// <summary>
        /// Replaces ComponentGantryMap with a new list on each call, so pairs learned earlier are
        /// dropped. Row == 1 is checked before Column == 1, so a 1x1 layout takes the top-right
        /// branch. Every component matching the first pair's reference designator is appended, so a
        /// board holding that designator twice adds two pairs.
        /// </summary>
        public void GenerateSingleCadMapComponentSequence(ComponentGantryPair firstPlxCompMap)
        {
            Set_Language(); 
            ComponentGantryMap = new List<ComponentGantryPair>();
            ComponentGantryMap.Add(firstPlxCompMap);

            // Single row: the second point comes from the top-right board, and the third is left
            // for the user to pick.
            if (Row == 1)
            {               
                foreach (PlxComponentViewModel plxCompVM in PlxFile.Panel.TopRightBoard.Components)
                {
                    // Matches on reference designator only, so the second point is the same part
                    // placed on another board.
                    if (plxCompVM.ReferenceDesignator == firstPlxCompMap.Component.ReferenceDesignator)
                    {
                        ComponentGantryPair map = new ComponentGantryPair();
                        map.Component = plxCompVM;
                        
                        // Chinese text puts the board phrase before the find phrase, while other
                        // languages use find-then-board order.
                        if (LanguageSetting.StrLanguage == "JPGui.Resources.Languages.Chinese")
                        {
                            map.MappingHeader = fromboard + plxCompVM.BoardId.ToString() + Find + plxCompVM.ReferenceDesignator;
                        }
                        else
                        {
                            map.MappingHeader = Find + plxCompVM.ReferenceDesignator + fromboard + plxCompVM.BoardId.ToString();
                        }
                        map.MappingInstruction = "Step 2 of 3: \nPlease learn second component gantry position. Board Id: " + plxCompVM.BoardId.ToString() +
                            ", Component RefDes : " + plxCompVM.ReferenceDesignator;
                        ComponentGantryMap.Add(map);
                        map.MappingInstruction = Step2;
                    }
                }

                // This third pair has no Component yet, and it must be set from the user's
                // selection before CalculateAffineMatrix reads Component.X. Indexing [1] throws if
                // no match was found on the board, because the list then holds only the first
                // pair.
                ComponentGantryPair map1 = new ComponentGantryPair();
                map1.MappingHeader = Find + ComponentGantryMap[1].Component.ReferenceDesignator + fromboard + ComponentGantryMap[1].Component.BoardId.ToString();
                map1.MappingInstruction = "Step 3 of 3: \nPlease select third component(prefer bottom right) from Board Id: " + ComponentGantryMap[1].Component.BoardId.ToString() +
                    " and map gantry.";
                ComponentGantryMap.Add(map1);
                map1.MappingInstruction = Step3;
            }
            else if (Column == 1)
            {
                // Single column: the second point comes from the bottom-right board instead.
                foreach (PlxComponentViewModel plxCompVM in PlxFile.Panel.BottomRightBoard.Components)
                {
                    if (plxCompVM.ReferenceDesignator == firstPlxCompMap.Component.ReferenceDesignator)
                    {
                        ComponentGantryPair map = new ComponentGantryPair();
                        map.Component = plxCompVM;

                        if (LanguageSetting.StrLanguage == "JPGui.Resources.Languages.Chinese")
                        {
                            map.MappingHeader = fromboard + plxCompVM.BoardId.ToString() + Find + plxCompVM.ReferenceDesignator;
                        }
                        else
                        {
                            map.MappingHeader = Find + plxCompVM.ReferenceDesignator + fromboard + plxCompVM.BoardId.ToString();
                        }
                        map.MappingInstruction = "Step 2 of 3: \nPlease learn second component gantry position. Board Id: " + plxCompVM.BoardId.ToString() +
                            ", Component RefDes : " + plxCompVM.ReferenceDesignator;
                        ComponentGantryMap.Add(map);
                        map.MappingInstruction = Step2;
                    }
                }

                ComponentGantryPair map1 = new ComponentGantryPair();
                map1.MappingHeader = Find + ComponentGantryMap[1].Component.ReferenceDesignator + fromboard + ComponentGantryMap[1].Component.BoardId.ToString();
                map1.MappingInstruction = "Step 3 of 3: \nPlease select third component(prefer bottom right) from Board Id: " + ComponentGantryMap[1].Component.BoardId.ToString() +
                    " and map gantry.";
                ComponentGantryMap.Add(map1);
                map1.MappingInstruction = Step3;
            }
            else
            {
                // Two or more rows and columns: the second point comes from the top-right board
                // and the third from the bottom-right board. Both use the first pair's designator,
                // so all three pairs get a component without a user pick.
                foreach (PlxComponentViewModel plxCompVM in PlxFile.Panel.TopRightBoard.Components)
                {
                    if (plxCompVM.ReferenceDesignator == firstPlxCompMap.Component.ReferenceDesignator)
                    {
                        ComponentGantryPair map = new ComponentGantryPair();
                        map.Component = plxCompVM;


                        if (LanguageSetting.StrLanguage == "JPGui.Resources.Languages.Chinese")
                        {
                            map.MappingHeader = fromboard + plxCompVM.BoardId.ToString() + Find + plxCompVM.ReferenceDesignator;
                        }
                        else
                        {
                            map.MappingHeader = Find + plxCompVM.ReferenceDesignator + fromboard + plxCompVM.BoardId.ToString();
                        }
                        map.MappingHeader = Find + plxCompVM.ReferenceDesignator + fromboard + plxCompVM.BoardId.ToString();
                        map.MappingInstruction = "Step 2 of 3: \nPlease learn second component gantry position. Board Id: " + plxCompVM.BoardId.ToString() +
                            ", Component RefDes : " + plxCompVM.ReferenceDesignator;
                        ComponentGantryMap.Add(map);
                        map.MappingInstruction = Step2;
                    }
                }

                // The bottom-right match supplies the third point, giving exactly three pairs when
                // each board has exactly one match.
                foreach (PlxComponentViewModel plxCompVM in PlxFile.Panel.BottomRightBoard.Components)
                {
                    if (plxCompVM.ReferenceDesignator == firstPlxCompMap.Component.ReferenceDesignator)
                    {
                        ComponentGantryPair map = new ComponentGantryPair();
                        map.Component = plxCompVM;
                        map.MappingHeader = Find + plxCompVM.ReferenceDesignator + fromboard + plxCompVM.BoardId.ToString();
                        map.MappingInstruction = "Step 3 of 3: \nPlease learn third(last) component gantry position. Board Id: " + plxCompVM.BoardId.ToString() +
                            ", Component RefDes : " + plxCompVM.ReferenceDesignator;
                        ComponentGantryMap.Add(map);
                        map.MappingInstruction = Step3_1;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces AffineM with a new matrix before checking the count, so on the error path
        /// callers see a fresh matrix rather than the previous fit. Exactly three pairs are
        /// required. The CAD points are passed first and the gantry points second, both in list
        /// order, so pair i's CAD point maps to pair i's gantry point.
        /// </summary>
        public void CalculateAffineMatrix()
        {
            AffineM = new AffineMatrix();

            if (ComponentGantryMap.Count == 3)
            {
                AffineM.CalculateAffineMatrix(
                    new Point(ComponentGantryMap[0].Component.X, ComponentGantryMap[0].Component.Y),
                    new Point(ComponentGantryMap[1].Component.X, ComponentGantryMap[1].Component.Y),
                    new Point(ComponentGantryMap[2].Component.X, ComponentGantryMap[2].Component.Y),
                    new Point(ComponentGantryMap[0].GantryPosition.X, ComponentGantryMap[0].GantryPosition.Y),
                    new Point(ComponentGantryMap[1].GantryPosition.X, ComponentGantryMap[1].GantryPosition.Y),
                    new Point(ComponentGantryMap[2].GantryPosition.X, ComponentGantryMap[2].GantryPosition.Y)
                    );
            }
            else
            {

                // Any other count only shows the localized message and leaves AffineM unfitted.
                // For example, the grid case leaves two pairs when the designator is missing from
                // one board.
                System.Windows.MessageBox.Show(message);
            }
        }

        /// <summary>
        /// Reads the strings from the resource set named by LanguageSetting.StrLanguage in
        /// MainWindow's assembly. When that name is null, the fields keep whatever values they
        /// already had.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                Step2 = rm.GetString("MultiBoaGenerator_Step2");
                Step3 = rm.GetString("MultiBoaGenerator_Step3");
                Step3_1 = rm.GetString("MultiBoaGenerator_Step3_1");
                Error = rm.GetString("MultiBoaGenerator_Error");
                message = rm.GetString("MultiBoaGenerator_message");
                Find = rm.GetString("MultiBoaGenerator_Find");
                fromboard = rm.GetString("MultiBoaGenerator_from_board");
            }
        }
    }
}
