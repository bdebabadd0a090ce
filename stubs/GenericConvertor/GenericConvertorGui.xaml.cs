// Stand-in for the screen of a CAD converter plug-in (see GenericConvertorPlugin.cs).
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using EvtaRix.DataLayer;
using JPBusinessLayerM.Plx;
using PluginContracts;

namespace GenericConvertor
{
    /// <summary>
    /// Picks a placement file, one component per line: reference designator, X, Y (millimetres),
    /// rotation (degrees), part number, shape; separated by commas or tabs. Lines that don't read
    /// so (headers, blank lines) are skipped. The components make one board.
    /// </summary>
    public partial class GenericConvertorGui : UserControl, IConvertorGui
    {
        #region Private Members

        private ResourceManager _resourceManager;

        #endregion

        #region Constructor

        public GenericConvertorGui()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        public event OnFileConvertedHandler OnFileConverted;

        #endregion

        #region Public Methods

        public void SetResourceManager(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
            TextBlock_SeperateBy.Text = resourceManager.GetString("PluginGenConv_PluginGui_SeperateBy");
            ComboBoxItem_Comma.Content = resourceManager.GetString("PluginGenConv_PluginGui_Comma");
            ComboBoxItem_Tab.Content = resourceManager.GetString("PluginGenConv_PluginGui_Tab");
            Button_ConvToPLX.Content = resourceManager.GetString("PluginGenConv_PluginGui_ConvToPLX");
        }

        #endregion

        #region Private Methods

        private void Button_ConvToPLX_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            char separator = ComboBox_Seperator.SelectedItem == ComboBoxItem_Tab ? '\t' : ',';
            PlxBoardViewModel board = new PlxBoardViewModel();
            foreach (string line in File.ReadAllLines(dialog.FileName))
            {
                string[] fields = line.Split(separator);
                double x, y, rotation;
                if (fields.Length < 6 || !_TryRead(fields[1], out x) || !_TryRead(fields[2], out y) || !_TryRead(fields[3], out rotation))
                {
                    continue;
                }

                Component component = new Component
                {
                    ReferenceDesignator = fields[0].Trim(),
                    X = (int)Math.Round(x * 1000),
                    Y = (int)Math.Round(y * 1000),
                    Orientation = (int)Math.Round(rotation),
                    PartNumber = fields[4].Trim(),
                    Shape = fields[5].Trim()
                };
                board.Components.Add(new PlxComponentViewModel(new PlxComponent { Component = component })
                {
                    NumberId = board.Components.Count + 1,
                    BoardId = 1
                });
            }

            if (board.Components.Count == 0)
            {
                MessageBox.Show(_resourceManager.GetString("PluginGenConv_PluginGui_message8"));
                return;
            }

            PlxFileParser plxParser = new PlxFileParser();
            plxParser.Panel.Boards.Add(board);
            plxParser.CalculateBoundingBox();
            OnFileConverted?.Invoke(plxParser);
        }

        private static bool _TryRead(string field, out double value)
        {
            return double.TryParse(field.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        #endregion
    }
}
