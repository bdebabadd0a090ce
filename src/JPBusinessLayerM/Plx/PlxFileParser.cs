using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using EvtaRix.DataLayer;
using JPBusinessLayerM.Core;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// Reads and writes a CAD program. The .plx file is XML: a Plx root (attributes Row1, Row2)
    /// holding the global Fiducial elements and one Board element per board, each with its
    /// Component and local Fiducial elements; these are the XmlSerializer form of
    /// EvtaRix.DataLayer.Component and Fiducial, with a NumberId attribute added. The board of a
    /// component or fiducial is the Board element holding it: on load its BoardId is that board's
    /// 1-based position (0 for a global fiducial). The .eplx file beside it holds each component's
    /// extended properties: an EPlx root with one Component element per component (attributes
    /// Board, the 1-based board position, and ReferenceDesignator) around the XmlSerializer form
    /// of ExtendProperties. Units are microns, Y up.
    /// </summary>
    public class PlxFileParser
    {
        #region Private Members

        /// <summary>
        /// Size of a component's bound when no algorithm gives its search window, in microns.
        /// </summary>
        private const int DefaultComponentSize = 1000;

        private static readonly XmlSerializer _componentSerializer = new XmlSerializer(typeof(Component));
        private static readonly XmlSerializer _fiducialSerializer = new XmlSerializer(typeof(Fiducial));
        private static readonly XmlSerializer _extendSerializer = new XmlSerializer(typeof(ExtendProperties));

        #endregion

        #region Constructor

        public PlxFileParser()
        {
            RawPlxFile = "";
            Row1 = "";
            Row2 = "";
            Panel = new PlxPanelViewModel();
            PartNumComponentMap = new Dictionary<string, List<PlxComponentViewModel>>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Path of the loaded .plx file; "" when none was loaded.
        /// </summary>
        public string RawPlxFile { get; set; }

        /// <summary>
        /// The program name: the .plx file name without its extension.
        /// </summary>
        public string ProgramName
        {
            get { return string.IsNullOrEmpty(RawPlxFile) ? "" : Path.GetFileNameWithoutExtension(RawPlxFile); }
        }

        /// <summary>
        /// First header row of the program, kept as it is.
        /// </summary>
        public string Row1 { get; set; }

        /// <summary>
        /// Second header row of the program, kept as it is.
        /// </summary>
        public string Row2 { get; set; }

        public PlxPanelViewModel Panel { get; set; }

        /// <summary>
        /// Components of all boards by part number, built on load.
        /// </summary>
        public Dictionary<string, List<PlxComponentViewModel>> PartNumComponentMap { get; private set; }

        public int TotalComponents
        {
            get { return Panel.Boards.Sum(b => b.Components.Count); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the .plx file and, when there is one beside it, its .eplx file. Returns false,
        /// keeping the current program, when a file is missing or malformed.
        /// </summary>
        public bool LoadFromFile(string fileName)
        {
            PlxPanelViewModel panel = new PlxPanelViewModel();
            XElement root;
            try
            {
                root = XElement.Load(fileName);
                if (root.Name != "Plx")
                {
                    return false;
                }

                foreach (XElement element in root.Elements("Fiducial"))
                {
                    panel.Fiducials.Add(_ReadFiducial(element, 0));
                }
                foreach (XElement boardElement in root.Elements("Board"))
                {
                    PlxBoardViewModel board = new PlxBoardViewModel();
                    int boardId = panel.Boards.Count + 1;
                    foreach (XElement element in boardElement.Elements("Component"))
                    {
                        Component component = (Component)_componentSerializer.Deserialize(element.CreateReader());
                        board.Components.Add(new PlxComponentViewModel(new PlxComponent { Component = component })
                        {
                            NumberId = (int)element.Attribute("NumberId"),
                            BoardId = boardId
                        });
                    }
                    foreach (XElement element in boardElement.Elements("Fiducial"))
                    {
                        board.Fiducials.Add(_ReadFiducial(element, boardId));
                    }
                    panel.Boards.Add(board);
                }

                string ePlxFile = Path.ChangeExtension(fileName, ".eplx");
                if (File.Exists(ePlxFile))
                {
                    _ReadEPlx(ePlxFile, panel);
                }
            }
            catch (Exception)
            {
                return false;
            }

            RawPlxFile = fileName;
            Row1 = (string)root.Attribute("Row1") ?? "";
            Row2 = (string)root.Attribute("Row2") ?? "";
            Panel = panel;
            PartNumComponentMap = new Dictionary<string, List<PlxComponentViewModel>>();
            foreach (PlxComponentViewModel component in panel.Boards.SelectMany(b => b.Components))
            {
                if (string.IsNullOrEmpty(component.PartNumber))
                {
                    continue;
                }
                if (!PartNumComponentMap.ContainsKey(component.PartNumber))
                {
                    PartNumComponentMap[component.PartNumber] = new List<PlxComponentViewModel>();
                }
                PartNumComponentMap[component.PartNumber].Add(component);
            }
            CalculateBoundingBox();
            return true;
        }

        /// <summary>
        /// Writes the program to a .plx file (without the extended properties: see SaveToEPlxFile).
        /// </summary>
        public void SaveToFile(string fileName)
        {
            XElement root = new XElement("Plx", new XAttribute("Row1", Row1 ?? ""), new XAttribute("Row2", Row2 ?? ""));
            if (Panel.Fiducials != null)
            {
                root.Add(Panel.Fiducials.Select(_WriteFiducial));
            }
            foreach (PlxBoardViewModel board in Panel.Boards)
            {
                XElement boardElement = new XElement("Board");
                foreach (PlxComponentViewModel component in board.Components)
                {
                    XElement element = _Serialize(_componentSerializer, component.Component);
                    element.Add(new XAttribute("NumberId", component.NumberId));
                    boardElement.Add(element);
                }
                if (board.Fiducials != null)
                {
                    boardElement.Add(board.Fiducials.Select(_WriteFiducial));
                }
                root.Add(boardElement);
            }
            root.Save(fileName);
        }

        /// <summary>
        /// Writes the extended properties of every component to an .eplx file.
        /// </summary>
        public void SaveToEPlxFile(string fileName)
        {
            XElement root = new XElement("EPlx");
            for (int i = 0; i < Panel.Boards.Count; i++)
            {
                foreach (PlxComponentViewModel component in Panel.Boards[i].Components)
                {
                    XElement element = new XElement("Component", new XAttribute("Board", i + 1),
                        new XAttribute("ReferenceDesignator", component.ReferenceDesignator ?? ""));
                    element.Add(_Serialize(_extendSerializer, component.ExtendProperties ?? new ExtendProperties()));
                    root.Add(element);
                }
            }
            root.Save(fileName);
        }

        /// <summary>
        /// Recalculates the bound of every component (its algorithm's search window about its
        /// position, or DefaultComponentSize square), of every board (around its components) and
        /// of the panel (around its boards).
        /// </summary>
        public void CalculateBoundingBox()
        {
            List<CartesianRect> boardBounds = new List<CartesianRect>();
            foreach (PlxBoardViewModel board in Panel.Boards)
            {
                foreach (PlxComponentViewModel component in board.Components)
                {
                    int width = component.Algo != null ? component.Algo.SearchWidth : DefaultComponentSize;
                    int height = component.Algo != null ? component.Algo.SearchHeight : DefaultComponentSize;
                    component.ComponentBound = new CartesianRect(component.X - width / 2, component.Y + height / 2,
                        component.X + width / 2, component.Y - height / 2);
                }
                board.BoardBound = _Union(board.Components.Select(c => c.ComponentBound));
                boardBounds.Add(board.BoardBound);
            }
            Panel.PanelBound = _Union(boardBounds);
        }

        /// <summary>
        /// Finds each component's images in the two folders: the files whose name is its reference
        /// designator or ends in "_" and it (any extension), as the algorithm visualizers read them.
        /// </summary>
        public void LoadComponentImage(string repFolder, string imageFolder)
        {
            ILookup<string, string> images = new[] { repFolder, imageFolder }
                .Where(Directory.Exists)
                .SelectMany(Directory.GetFiles)
                .ToLookup(f => _RefDesOf(Path.GetFileNameWithoutExtension(f)), StringComparer.OrdinalIgnoreCase);

            foreach (PlxComponentViewModel component in Panel.Boards.SelectMany(b => b.Components))
            {
                component.ImagePaths.Clear();
                component.ImagePaths.AddRange(images[component.ReferenceDesignator ?? ""]);
            }
        }

        #endregion

        #region Private Methods

        private static XElement _Serialize(XmlSerializer serializer, object value)
        {
            XDocument document = new XDocument();
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            using (XmlWriter writer = document.CreateWriter())
            {
                serializer.Serialize(writer, value, namespaces);
            }
            return document.Root;
        }

        private static XElement _WriteFiducial(PlxFiducialViewModel fiducial)
        {
            XElement element = _Serialize(_fiducialSerializer, new Fiducial { X = fiducial.X, Y = fiducial.Y });
            element.Add(new XAttribute("NumberId", fiducial.NumberId));
            return element;
        }

        private static PlxFiducialViewModel _ReadFiducial(XElement element, int boardId)
        {
            Fiducial fiducial = (Fiducial)_fiducialSerializer.Deserialize(element.CreateReader());
            return new PlxFiducialViewModel(new PlxFiducial { BoardId = boardId, Fiducial = fiducial })
            {
                NumberId = (int)element.Attribute("NumberId")
            };
        }

        /// <summary>
        /// Gives each component the extended properties stored for its board and reference
        /// designator; the others get none.
        /// </summary>
        private static void _ReadEPlx(string fileName, PlxPanelViewModel panel)
        {
            Dictionary<string, ExtendProperties> properties = new Dictionary<string, ExtendProperties>();
            foreach (XElement element in XElement.Load(fileName).Elements("Component"))
            {
                properties[(string)element.Attribute("Board") + ":" + (string)element.Attribute("ReferenceDesignator")] =
                    (ExtendProperties)_extendSerializer.Deserialize(element.Elements().First().CreateReader());
            }

            for (int i = 0; i < panel.Boards.Count; i++)
            {
                foreach (PlxComponentViewModel component in panel.Boards[i].Components)
                {
                    ExtendProperties extendProperties;
                    if (properties.TryGetValue((i + 1) + ":" + component.ReferenceDesignator, out extendProperties))
                    {
                        component.ExtendProperties = extendProperties;
                    }
                }
            }
        }

        /// <summary>
        /// The reference designator an image file name gives: the part after its last "_", or the
        /// whole name.
        /// </summary>
        private static string _RefDesOf(string name)
        {
            return name.Substring(name.LastIndexOf('_') + 1);
        }

        /// <summary>
        /// The bound around all the given bounds; a zero rectangle when there are none.
        /// </summary>
        private static CartesianRect _Union(IEnumerable<CartesianRect> bounds)
        {
            List<CartesianRect> list = bounds.ToList();
            if (list.Count == 0)
            {
                return new CartesianRect(0, 0, 0, 0);
            }
            return new CartesianRect(list.Min(b => b.Left), list.Max(b => b.Top), list.Max(b => b.Right), list.Min(b => b.Bottom));
        }

        #endregion
    }
}
