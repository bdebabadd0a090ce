using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using DotNetZip;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Plx;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// An algorithm database: the algorithms of one or more .dat files (or of a golden library),
    /// their look-ups and the clashes among them, and the writers that put them into a .dat file
    /// or a golden library folder (see DatabaseFile for both forms).
    /// </summary>
    public class AlgoDatabaseManager
    {
        #region Private Members

        private ResourceManager _resourceManager;
        private bool _isValidHeader;
        private readonly Dictionary<Algorithm, string> _programNames = new Dictionary<Algorithm, string>();
        private readonly Dictionary<string, string> _ocvImagePaths = new Dictionary<string, string>();

        /// <summary>
        /// Device names of the OCV and alternate algorithms, which are kept out of the part number
        /// look-ups and are written inside their parent's library folder.
        /// </summary>
        private readonly HashSet<string> _subNames = new HashSet<string>();

        #endregion

        #region Constructor

        public AlgoDatabaseManager()
        {
            _Reset();
            OcvPrefix = ConfigReader.Instance.LibraryConfig.OcvRenameSetting.OcvPrefix;
            OcvPostfix = ConfigReader.Instance.LibraryConfig.OcvRenameSetting.OcvPostfix;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Every algorithm, OCV and alternate ones included, in load order.
        /// </summary>
        public List<Algorithm> Algorithms { get; private set; }

        public AlgoMapTable AlgoMapTable { get; private set; }

        public AlgoConflictManager AlgoConflictManager { get; private set; }

        /// <summary>
        /// What OCV renaming puts before a model name; the configured one by default.
        /// </summary>
        public string OcvPrefix { get; set; }

        /// <summary>
        /// What OCV renaming puts after a model name; the configured one by default.
        /// </summary>
        public string OcvPostfix { get; set; }

        #endregion

        #region Internal Properties

        /// <summary>
        /// The algorithms that are neither an OCV check nor an alternate of another.
        /// </summary>
        internal IEnumerable<Algorithm> MainAlgorithms
        {
            get { return Algorithms.Where(a => !_subNames.Contains(a.DeviceName)); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives the messages (AlgoDataBase_message1, 3) in the chosen language.
        /// </summary>
        public void SetResourceManager(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        /// <summary>
        /// Replaces the content with the database of the program on the active V510 (none when
        /// the program has none). Throws when that file is not a database.
        /// </summary>
        public void LoadDatabase(string programName)
        {
            _Reset();
            string datPath = new DatabaseMap(ConfigReader.Instance.Config.ActiveV510Path).GetDatabaseFullPath(programName);
            if (datPath != string.Empty)
            {
                LoadDatabaseWithAlternate(datPath);
                if (!_isValidHeader)
                {
                    throw new InvalidDataException(_Message("AlgoDataBase_message1", "Failed to load the algorithm database.") + " " + datPath);
                }
            }
        }

        /// <summary>
        /// Adds the algorithms of a .dat file, with their OCV checks and alternates, to those
        /// already loaded; clashes with them are recorded. A missing file or one without a valid
        /// header adds nothing (see IsValidDatabaseHeader).
        /// </summary>
        public void LoadDatabaseWithAlternate(string datPath)
        {
            Load(datPath, datPath);
        }

        /// <summary>
        /// Whether the file loaded last was an algorithm database.
        /// </summary>
        public bool IsValidDatabaseHeader()
        {
            return _isValidHeader;
        }

        /// <summary>
        /// Gives each component the algorithm of its device type, else of its part number, else
        /// none.
        /// </summary>
        public void MapAlgorithm(ref PlxFileParser plxFile)
        {
            foreach (PlxComponentViewModel component in plxFile.Panel.Boards.SelectMany(b => b.Components))
            {
                component.Algo = Find(component);
            }
        }

        /// <summary>
        /// The file the algorithm was loaded from ("Golden Library" for a library's); "" for one
        /// added otherwise.
        /// </summary>
        public string GetProgramName(Algorithm algo)
        {
            string programName;
            return _programNames.TryGetValue(algo, out programName) ? programName : string.Empty;
        }

        /// <summary>
        /// Adds the component images the parser found to the algorithm of each component.
        /// </summary>
        public void LoadComponentImage(PlxFileParser plxFile)
        {
            foreach (PlxComponentViewModel component in plxFile.Panel.Boards.SelectMany(b => b.Components))
            {
                Algorithm algo = Find(component);
                if (algo != null)
                {
                    algo.AlgorithmImage.AlgorithmImagePathList.AddRange(
                        component.ImagePaths.Except(algo.AlgorithmImage.AlgorithmImagePathList).ToList());
                }
            }
        }

        /// <summary>
        /// Adds one algorithm (not its OCV checks or alternates, which are added on their own).
        /// </summary>
        public void AddAlgorithm(Algorithm algo)
        {
            _Add(algo, string.Empty);
        }

        /// <summary>
        /// Takes the part number away from every algorithm.
        /// </summary>
        public void DeletePartNumberFromDatabase(string partNum)
        {
            foreach (Algorithm algo in Algorithms)
            {
                algo.UserPartNum.RemoveAll(p => p == partNum);
            }
            AlgoMapTable.AlgoPartNumMap.Remove(partNum);
        }

        /// <summary>
        /// Sets the image of an OCV model.
        /// </summary>
        public void AddOcvImgPath(string path, string modelName)
        {
            _ocvImagePaths[modelName] = path;
        }

        /// <summary>
        /// Writes every algorithm to a .dat file and copies the OCV model images into a folder of
        /// the .dat's name beside it, where no other program's database writes. On failure it
        /// says why and gives false.
        /// </summary>
        public bool WriteDatabaseAndOCV(string dat)
        {
            try
            {
                Dictionary<string, string> ocvImages = new Dictionary<string, string>(_ocvImagePaths);
                foreach (OcvAlgorithm ocv in Algorithms.SelectMany(a => a.OcvAlgorithms.Values))
                {
                    if (!ocvImages.ContainsKey(ocv.OcvModelName))
                    {
                        ocvImages.Add(ocv.OcvModelName, ocv.OcvImagePath);
                    }
                }
                List<AlternateAlgo> alternates = AlgoMapTable.AlternateAlgoMap.SelectMany(pair => pair.Value.Select(alt =>
                    new AlternateAlgo { DeviceName = pair.Key, AlternateDeviceName = alt.AlternateDeviceName })).ToList();
                DatabaseFile.Write(dat, Algorithms, alternates, ocvImages, false, Path.GetFileNameWithoutExtension(dat));
                return true;
            }
            catch (Exception ex)
            {
                _ShowError(_Message("AlgoDataBase_message3", "Failed to save the algorithm database.") + " " + dat + " : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the .dat file in place of the content and gives every OCV model its default name
        /// (OcvPrefix + name + OcvPostfix, unless it already has it), in the file too.
        /// </summary>
        public void RenameOCV_Dat(string dat)
        {
            _Reset();
            Load(dat, dat);
            if (!_isValidHeader)
            {
                return;
            }
            foreach (OcvAlgorithm ocv in AlgoMapTable.OcvAlgos.Values.ToList())
            {
                string name = ocv.OcvModelName;
                string defaultName = _DefaultOcvName(name);
                ocv.Algo.RenameDeviceName(defaultName);
                foreach (Algorithm parent in Algorithms.Where(a => a.OcvAlgorithms.ContainsKey(name)))
                {
                    parent.OcvAlgorithms.Remove(name);
                    parent.OcvAlgorithms[defaultName] = ocv;
                }
                string image;
                if (_ocvImagePaths.TryGetValue(name, out image))
                {
                    _ocvImagePaths.Remove(name);
                    _ocvImagePaths[defaultName] = image;
                }
            }
            if (WriteDatabaseAndOCV(dat))
            {
                _Reset();
                Load(dat, dat);
            }
        }

        /// <summary>
        /// Writes every algorithm (with its OCV checks and alternates) into the library folder.
        /// </summary>
        public bool WriteToJetAlgoLibrary(string jetAlgoLibPath)
        {
            return _WriteToLibrary(jetAlgoLibPath, MainAlgorithms);
        }

        /// <summary>
        /// Writes the selected algorithms of AlgoWithPartnum into the library folder.
        /// </summary>
        public bool WriteAlgoWithPartnumToJetAlgoLibrary(string jetAlgoLibPath)
        {
            return _WriteToLibrary(jetAlgoLibPath, AlgoMapTable.AlgoWithPartnum.Values.Where(a => a.IsSelected));
        }

        /// <summary>
        /// Writes the selected algorithms of AlgoWithoutPartnum into the library folder.
        /// </summary>
        public bool WriteAlgoWithoutPartnumToJetAlgoLibrary(string jetAlgoLibPath)
        {
            return _WriteToLibrary(jetAlgoLibPath, AlgoMapTable.AlgoWithoutPartnum.Values.Where(a => a.IsSelected));
        }

        /// <summary>
        /// Replaces the library algorithm of each selected device conflict by the program's
        /// (the first pair), with the program's alternates from algoMapTable; the library's folder
        /// is zipped first into historyPath\name\name_yyyyMMddHHmmss.zip.
        /// </summary>
        public bool WriteAlgoDeviceConflictToJetAlgoLibrary(string jetAlgoLibPath, string jetAlgoLibHistoryPath, AlgoMapTable algoMapTable)
        {
            return _TryWrite(_Selected(AlgoConflictManager.DeviceConflictAlgorithms), pair =>
            {
                Algorithm algo = pair.Value.AlgoProgramPairs[0].Algo;
                string folder = Path.Combine(jetAlgoLibPath, "jp_" + algo.DeviceName);
                if (Directory.Exists(folder))
                {
                    Zip.ZipFolder(Path.Combine(jetAlgoLibHistoryPath, algo.DeviceName,
                        algo.DeviceName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip"), folder);
                    Directory.Delete(folder, true);
                }
                Algorithm written = algo.OcvOptionFlag == 0 ? _WithDefaultOcvNames(algo) : algo;
                written.SerializeIntoLibraryFolder(jetAlgoLibPath, _Alternates(algoMapTable, algo));
            });
        }

        /// <summary>
        /// Adds the program's algorithm of each selected device conflict to the library algorithm
        /// of that name as an alternate.
        /// </summary>
        public bool WriteAlgoDeviceConflictAsAlternateToJetAlgoLibrary(string jetAlgoLibPath, AlgoMapTable libraryMapTable)
        {
            return _TryWrite(_Selected(AlgoConflictManager.DeviceConflictAlgorithms).Where(p => libraryMapTable.AlgoDeviceMap.ContainsKey(p.Key)),
                pair => _WriteAsAlternate(jetAlgoLibPath, libraryMapTable, libraryMapTable.AlgoDeviceMap[pair.Key],
                    pair.Value.AlgoProgramPairs[0].Algo));
        }

        /// <summary>
        /// Gives the part number of each selected part number conflict to the program's algorithm
        /// alone: it leaves the library algorithms using it, and the program's algorithm (with its
        /// alternates from algoMapTable) joins the library.
        /// </summary>
        public bool WritePartNumberConflictToJetAlgoLibrary(string jetAlgoLibPath, AlgoMapTable algoMapTable)
        {
            return _TryWrite(_Selected(AlgoConflictManager.PartNumConflictAlgorithms), pair =>
            {
                foreach (Algorithm libraryAlgo in _LibraryAlgorithms(pair.Value))
                {
                    libraryAlgo.UserPartNum.Remove(pair.Key);
                    libraryAlgo.SerializeIntoLibraryFolder(jetAlgoLibPath, _Alternates(libraryAlgo));
                }
                Algorithm algo = pair.Value.AlgoProgramPairs[0].Algo;
                algo.SerializeIntoLibraryFolder(jetAlgoLibPath, _Alternates(algoMapTable, algo));
            });
        }

        /// <summary>
        /// Adds the program's algorithm of each selected part number conflict as an alternate to
        /// the library algorithm of that part number.
        /// </summary>
        public bool WritePartNumConflictAsAlternateToJetAlgoLibrary(string jetAlgoLibPath, AlgoMapTable libraryMapTable)
        {
            return _TryWrite(_Selected(AlgoConflictManager.PartNumConflictAlgorithms).Where(p => libraryMapTable.AlgoPartNumMap.ContainsKey(p.Key)),
                pair => _WriteAsAlternate(jetAlgoLibPath, libraryMapTable, libraryMapTable.AlgoPartNumMap[pair.Key],
                    pair.Value.AlgoProgramPairs[0].Algo));
        }

        /// <summary>
        /// Puts the program's OCV check (from algoMapTable) of each selected OCV conflict in place
        /// of the library's, in the library algorithms holding it.
        /// </summary>
        public bool WriteOCVConflictToJetAlgoLibrary(string jetAlgoLibPath, AlgoMapTable algoMapTable)
        {
            return _TryWrite(_Selected(AlgoConflictManager.OcvConflictAlgorithms).Where(p => algoMapTable.OcvAlgos.ContainsKey(p.Key)), pair =>
            {
                foreach (Algorithm libraryAlgo in _LibraryAlgorithms(pair.Value))
                {
                    libraryAlgo.OcvAlgorithms[pair.Key] = algoMapTable.OcvAlgos[pair.Key];
                    libraryAlgo.SerializeIntoLibraryFolder(jetAlgoLibPath, _Alternates(libraryAlgo));
                }
            });
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Adds the algorithms of a database file under the given program name (see
        /// LoadDatabaseWithAlternate).
        /// </summary>
        internal void Load(string file, string programName)
        {
            _isValidHeader = false;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }
            DatabaseFile data;
            try
            {
                data = DatabaseFile.Read(file);
            }
            catch (InvalidOperationException)
            {
                return;
            }
            if (data.Header != DatabaseFile.ValidHeader)
            {
                return;
            }
            _isValidHeader = true;

            Dictionary<string, Algorithm> byName = new Dictionary<string, Algorithm>();
            foreach (Algorithm algo in data.Algorithms.Where(a => !byName.ContainsKey(a.DeviceName)))
            {
                byName.Add(algo.DeviceName, algo);
            }
            Dictionary<string, string> images = new Dictionary<string, string>();
            foreach (OcvImage image in data.OcvImages)
            {
                images[image.ModelName] = image.Path;
                _ocvImagePaths[image.ModelName] = image.Path;
            }
            foreach (Algorithm algo in data.Algorithms)
            {
                foreach (string name in algo.OcvNames.Where(byName.ContainsKey))
                {
                    string image;
                    images.TryGetValue(name, out image);
                    algo.OcvAlgorithms[name] = new OcvAlgorithm(byName[name], image);
                }
            }
            foreach (AlternateAlgo alternate in data.Alternates)
            {
                if (byName.ContainsKey(alternate.DeviceName) && byName.ContainsKey(alternate.AlternateDeviceName))
                {
                    byName[alternate.DeviceName].AlternateAlgorithms[alternate.AlternateDeviceName] =
                        new AltAlgorithm(byName[alternate.AlternateDeviceName], alternate);
                }
                if (!AlgoMapTable.AlternateAlgoMap.ContainsKey(alternate.DeviceName))
                {
                    AlgoMapTable.AlternateAlgoMap.Add(alternate.DeviceName, new List<AlternateAlgo>());
                }
                AlgoMapTable.AlternateAlgoMap[alternate.DeviceName].Add(alternate);
                AlgoMapTable.AlternateAlgoList.Add(alternate);
            }

            // Parents first, so that their OCV checks and alternates are known as such.
            HashSet<string> subNames = new HashSet<string>(data.Algorithms.SelectMany(a => a.OcvAlgorithms.Keys.Concat(a.AlternateAlgorithms.Keys)));
            foreach (Algorithm algo in data.Algorithms.OrderBy(a => subNames.Contains(a.DeviceName)))
            {
                _Add(algo, programName);
            }
        }

        /// <summary>
        /// Adds an algorithm with its OCV checks and alternates.
        /// </summary>
        internal void AddWithSubs(Algorithm algo, string programName)
        {
            _Add(algo, programName);
            foreach (OcvAlgorithm ocv in algo.OcvAlgorithms.Values)
            {
                _Add(ocv.Algo, programName);
                _ocvImagePaths[ocv.OcvModelName] = ocv.OcvImagePath;
            }
            foreach (AltAlgorithm alternate in algo.AlternateAlgorithms.Values)
            {
                AddWithSubs(alternate.Algo, programName);
            }
            if (algo.AlternateAlgorithms.Count > 0 && !AlgoMapTable.AlternateAlgoMap.ContainsKey(algo.DeviceName))
            {
                List<AlternateAlgo> alternates = _Alternates(algo);
                AlgoMapTable.AlternateAlgoMap.Add(algo.DeviceName, alternates);
                AlgoMapTable.AlternateAlgoList.AddRange(alternates);
            }
        }

        /// <summary>
        /// Adds a program's algorithm to this comparison result, sorted against the library: a
        /// device conflict when the library has its device name, a part number conflict when a
        /// library algorithm of another name uses one of its part numbers, else a new algorithm
        /// with or without part number; each OCV check is an OCV conflict when the library has its
        /// name, else a new OCV.
        /// </summary>
        internal void AddCompared(Algorithm algo, string programName, AlgoDatabaseManager library)
        {
            AddWithSubs(algo, programName);
            AlgorithmProgramPair pair = new AlgorithmProgramPair(algo, programName);
            Algorithm libraryAlgo;
            if (library.AlgoMapTable.AlgoDeviceMap.TryGetValue(algo.DeviceName, out libraryAlgo))
            {
                AlgoConflictManager.AddDeviceConflict(pair, library._Pair(libraryAlgo));
                _Unlist(algo);
            }
            foreach (string partNum in algo.UserPartNum)
            {
                if (library.AlgoMapTable.AlgoPartNumMap.TryGetValue(partNum, out libraryAlgo) && libraryAlgo.DeviceName != algo.DeviceName)
                {
                    AlgoConflictManager.AddPartNumConflict(partNum, pair, library._Pair(libraryAlgo));
                    _Unlist(algo);
                }
            }
            foreach (string ocvName in algo.OcvAlgorithms.Keys.Where(library.AlgoMapTable.OcvAlgos.ContainsKey))
            {
                AlgoConflictManager.AddOcvConflict(ocvName, pair,
                    library._Pair(library.Algorithms.First(a => a.OcvAlgorithms.ContainsKey(ocvName))));
                AlgoMapTable.OcvAlgos.Remove(ocvName);
            }
        }

        /// <summary>
        /// The algorithm of a component: that of its device type, else of its part number.
        /// </summary>
        internal Algorithm Find(PlxComponentViewModel component)
        {
            Algorithm algo;
            if (AlgoMapTable.AlgoDeviceMap.TryGetValue(component.DeviceType ?? "", out algo)
                || AlgoMapTable.AlgoPartNumMap.TryGetValue(component.PartNumber ?? "", out algo))
            {
                return algo;
            }
            return null;
        }

        #endregion

        #region Private Methods

        private void _Reset()
        {
            Algorithms = new List<Algorithm>();
            AlgoMapTable = new AlgoMapTable();
            AlgoConflictManager = new AlgoConflictManager();
            _programNames.Clear();
            _ocvImagePaths.Clear();
            _subNames.Clear();
        }

        /// <summary>
        /// Adds an algorithm to the list and the look-ups, recording device name and part number
        /// clashes with those added before.
        /// </summary>
        private void _Add(Algorithm algo, string programName)
        {
            if (Algorithms.Contains(algo))
            {
                return;
            }
            Algorithms.Add(algo);
            _programNames[algo] = programName;
            foreach (KeyValuePair<string, OcvAlgorithm> ocv in algo.OcvAlgorithms)
            {
                _subNames.Add(ocv.Key);
                if (!AlgoMapTable.OcvAlgos.ContainsKey(ocv.Key))
                {
                    AlgoMapTable.OcvAlgos.Add(ocv.Key, ocv.Value);
                }
            }
            _subNames.UnionWith(algo.AlternateAlgorithms.Keys);

            Algorithm first;
            if (AlgoMapTable.AlgoDeviceMap.TryGetValue(algo.DeviceName, out first))
            {
                AlgoConflictManager.AddDeviceConflict(_Pair(first), _Pair(algo));
                return;
            }
            AlgoMapTable.AlgoDeviceMap.Add(algo.DeviceName, algo);
            if (_subNames.Contains(algo.DeviceName))
            {
                return;
            }
            foreach (string partNum in algo.UserPartNum)
            {
                if (!AlgoMapTable.AlgoPartNumMap.TryGetValue(partNum, out first))
                {
                    AlgoMapTable.AlgoPartNumMap.Add(partNum, algo);
                }
                else if (first.DeviceName != algo.DeviceName)
                {
                    AlgoConflictManager.AddPartNumConflict(partNum, _Pair(first), _Pair(algo));
                }
            }
            (algo.UserPartNum.Count > 0 ? AlgoMapTable.AlgoWithPartnum : AlgoMapTable.AlgoWithoutPartnum)[algo.DeviceName] = algo;
        }

        private AlgorithmProgramPair _Pair(Algorithm algo)
        {
            return new AlgorithmProgramPair(algo, GetProgramName(algo));
        }

        /// <summary>
        /// Takes a clashing algorithm out of the new ones.
        /// </summary>
        private void _Unlist(Algorithm algo)
        {
            AlgoMapTable.AlgoWithPartnum.Remove(algo.DeviceName);
            AlgoMapTable.AlgoWithoutPartnum.Remove(algo.DeviceName);
        }

        /// <summary>
        /// The library algorithms of a conflict (pairs of the golden library).
        /// </summary>
        private static IEnumerable<Algorithm> _LibraryAlgorithms(ConflictAlgorithm conflict)
        {
            return conflict.AlgoProgramPairs.Where(p => p.FullDatFilePath == Library.AlgoLibraryManager.GoldenLibraryName)
                .Select(p => p.Algo);
        }

        private static IEnumerable<KeyValuePair<string, ConflictAlgorithm>> _Selected(Dictionary<string, ConflictAlgorithm> conflicts)
        {
            return conflicts.Where(p => p.Value.IsSelected);
        }

        /// <summary>
        /// The alternate list entries of an algorithm in a map table.
        /// </summary>
        private static List<AlternateAlgo> _Alternates(AlgoMapTable algoMapTable, Algorithm algo)
        {
            List<AlternateAlgo> alternates;
            return algoMapTable.AlternateAlgoMap.TryGetValue(algo.DeviceName, out alternates) ? alternates : new List<AlternateAlgo>();
        }

        private static List<AlternateAlgo> _Alternates(Algorithm algo)
        {
            return algo.AlternateAlgorithms.Values.Select(a => a.AltFile).ToList();
        }

        /// <summary>
        /// Writes a copy of algo as a new alternate (named target_altN) of the library algorithm
        /// target, rewriting target's library folder.
        /// </summary>
        private static void _WriteAsAlternate(string jetAlgoLibPath, AlgoMapTable libraryMapTable, Algorithm target, Algorithm algo)
        {
            int number = 1;
            string name;
            do
            {
                name = target.DeviceName + "_alt" + number++;
            }
            while (libraryMapTable.AlgoDeviceMap.ContainsKey(name) || target.AlternateAlgorithms.ContainsKey(name));

            Algorithm alternate = algo.Clone();
            alternate.RenameDeviceName(name);
            target.AlternateAlgorithms[name] = new AltAlgorithm(alternate,
                new AlternateAlgo { DeviceName = target.DeviceName, AlternateDeviceName = name });
            target.SerializeIntoLibraryFolder(jetAlgoLibPath, _Alternates(target));
        }

        /// <summary>
        /// A copy of the algorithm whose OCV checks carry their default names.
        /// </summary>
        private Algorithm _WithDefaultOcvNames(Algorithm algo)
        {
            Algorithm copy = algo.Clone();
            copy.OcvAlgorithms.Clear();
            foreach (OcvAlgorithm ocv in algo.OcvAlgorithms.Values)
            {
                Algorithm ocvAlgo = ocv.Algo.Clone();
                ocvAlgo.RenameDeviceName(_DefaultOcvName(ocv.OcvModelName));
                copy.OcvAlgorithms[ocvAlgo.DeviceName] = new OcvAlgorithm(ocvAlgo, ocv.OcvImagePath);
            }
            return copy;
        }

        private string _DefaultOcvName(string name)
        {
            string prefix = OcvPrefix ?? "";
            string postfix = OcvPostfix ?? "";
            return name.StartsWith(prefix) && name.EndsWith(postfix) ? name : prefix + name + postfix;
        }

        /// <summary>
        /// Writes each algorithm, with its alternates in this database, into the library folder.
        /// </summary>
        private bool _WriteToLibrary(string jetAlgoLibPath, IEnumerable<Algorithm> algorithms)
        {
            return _TryWrite(algorithms, algo => algo.SerializeIntoLibraryFolder(jetAlgoLibPath, _Alternates(AlgoMapTable, algo)));
        }

        /// <summary>
        /// Writes each item; true when at least one was written and none failed.
        /// </summary>
        private static bool _TryWrite<T>(IEnumerable<T> items, Action<T> write)
        {
            try
            {
                int written = 0;
                foreach (T item in items.ToList())
                {
                    write(item);
                    written++;
                }
                return written > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string _Message(string key, string text)
        {
            return _resourceManager?.GetString(key) ?? text;
        }

        /// <summary>
        /// Kept apart so that only showing a message needs the WPF assemblies.
        /// </summary>
        private static void _ShowError(string message)
        {
            System.Windows.MessageBox.Show(message, "Algorithm Database");
        }

        #endregion
    }
}
