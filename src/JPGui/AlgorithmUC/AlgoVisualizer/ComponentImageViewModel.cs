using System.Windows.Media.Imaging;

namespace JPGui.AlgorithmUC.AlgoVisualizer
{
   /// <summary>
   /// Pairs a board reference designator with its image for display.
   /// </summary>
   public class ComponentImageViewModel
    {
       /// <summary>
       /// Component's refdes in a pcb.
       /// </summary>
        public string RefDes { get; set; }

        /// <summary>
        /// bitmap image of the specified image component
        /// </summary>
        public BitmapImage ComponentImage { get; set; }
    }
}
