// Stand-in for the AOI inspection engine's COM wrapper (see V510Machine.cs). Each part answers
// from the settings file or from the little state it keeps (stage position, current view).
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace V510Com.Common
{
    public enum Designator
    {
        Null
    }
}

namespace V510Com.Wrapper
{
    /// <summary>
    /// What the stand-in engine reports, read from V510Machine.xml beside this assembly; a missing
    /// file gives these defaults.
    /// </summary>
    public class V510MachineSetting
    {
        public string AoiEngineVersion { get; set; } = "0.0.0";
        public string JPToEngineVersion2D { get; set; } = "0.0.0";
        public string JPToEngineVersion3D { get; set; } = "0.0.0";
        public bool AOInEngineActive { get; set; }
        public bool CompatibleV510Active { get; set; }
        public bool OLP { get; set; }
        public string BoardTemplate { get; set; } = "";
        public int UserAccessLevel { get; set; }
        public int FrameWidth { get; set; } = 1000;
        public int FrameHeight { get; set; } = 1000;
        public double XResolution { get; set; } = 20;
        public double YResolution { get; set; } = 20;

        public static V510MachineSetting Load()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(V510MachineSetting).Assembly.Location), "V510Machine.xml");
            if (!File.Exists(file))
            {
                return new V510MachineSetting();
            }

            using (FileStream stream = File.OpenRead(file))
            {
                return (V510MachineSetting)new XmlSerializer(typeof(V510MachineSetting)).Deserialize(stream);
            }
        }
    }

    public class V510ComWrapper
    {
        private readonly Board _board;
        private readonly GS1 _gs1;
        private readonly Database _database;
        private readonly Stage _stage = new Stage();
        private readonly View _view = new View();
        private readonly Fiducial _fiducial = new Fiducial();
        private readonly Images _images = new Images();

        public V510ComWrapper(V510MachineSetting setting)
        {
            V510MachineSetting = setting;
            _board = new Board(setting);
            _gs1 = new GS1(setting);
            _database = new Database(setting);
        }

        public V510MachineSetting V510MachineSetting { get; private set; }

        public string GetAoiEngineVersion() { return V510MachineSetting.AoiEngineVersion; }
        public string GetJPToEngineVersion2D() { return V510MachineSetting.JPToEngineVersion2D; }
        public string GetJPToEngineVersion3D() { return V510MachineSetting.JPToEngineVersion3D; }
        public bool isAOInEngineActive() { return V510MachineSetting.AOInEngineActive; }
        public bool IsCompatibleV510Active() { return V510MachineSetting.CompatibleV510Active; }
        public bool isOLP() { return V510MachineSetting.OLP; }

        /// <summary>Microns per pixel.</summary>
        public double GetXResolution() { return V510MachineSetting.XResolution; }
        public double GetYResolution() { return V510MachineSetting.YResolution; }

        /// <summary>There is no engine process to attach to.</summary>
        public Process GetAOInEngineProcess() { return null; }

        public Board Board() { return _board; }
        public GS1 GS1() { return _gs1; }
        public Database Database() { return _database; }
        public Stage Stage() { return _stage; }
        public View View() { return _view; }
        public Fiducial Fiducial() { return _fiducial; }
        public Images Images() { return _images; }
    }

    public class Board
    {
        private readonly V510MachineSetting _setting;

        public Board(V510MachineSetting setting) { _setting = setting; }

        /// <summary>The program loaded on the machine, without extension.</summary>
        public string GetBoardTemplate() { return _setting.BoardTemplate; }
    }

    public class GS1
    {
        private readonly V510MachineSetting _setting;

        public GS1(V510MachineSetting setting) { _setting = setting; }

        /// <summary>0 is the operator level.</summary>
        public int getUserAccessLevel() { return _setting.UserAccessLevel; }

        public void ReloadProgram(ref string message)
        {
            message = "Program " + _setting.BoardTemplate + " reloaded.";
        }
    }

    public class Database
    {
        private readonly V510MachineSetting _setting;
        private string _databaseName = "";

        public Database(V510MachineSetting setting) { _setting = setting; }

        public void MapCurrentTemplateToDatabase(string datFile) { _databaseName = datFile; }

        public string GetCurrentDatabaseName() { return _databaseName; }

        public void JogToComponent(string refDes, Common.Designator designator, bool inspect) { }

        /// <summary>The search box of the component jogged to: the middle half of the frame.</summary>
        public void GetSearchBoxCoordinates(ref int x1, ref int x2, ref int y1, ref int y2)
        {
            x1 = _setting.FrameWidth / 4;
            x2 = _setting.FrameWidth * 3 / 4;
            y1 = _setting.FrameHeight / 4;
            y2 = _setting.FrameHeight * 3 / 4;
        }
    }

    public class Stage
    {
        public enum Direction { LEFT, RIGHT, UP, DOWN }

        public enum MoveSize { SMALL }

        public enum MoveOption { MO_MATN }

        /// <summary>Microns moved by one small jog.</summary>
        private const int SmallStep = 1000;

        /// <summary>The stage position in microns.</summary>
        public int X { get; private set; }
        public int Y { get; private set; }

        public void Move(Direction direction, MoveSize size, MoveOption option)
        {
            switch (direction)
            {
                case Direction.LEFT: X -= SmallStep; break;
                case Direction.RIGHT: X += SmallStep; break;
                case Direction.UP: Y += SmallStep; break;
                case Direction.DOWN: Y -= SmallStep; break;
            }
        }

        public void MoveToRealPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>The stand-in has one view.</summary>
    public class View
    {
        public int GetViewCount() { return 1; }
        public int GotoPreviousView() { return 0; }
        public int GotoNextView() { return 0; }
        public void GotoView(int view) { }
    }

    public class Fiducial
    {
        public void StartVisitingBothFiducials() { }
        public void GetFiducialCount(ref int count) { count = 0; }
        public void InspectFiducial(int fiducial, bool show, ref int score, ref int x, ref int y) { }
        public int GetCurrentFiducial() { return 0; }
        public void GetFiducialPos(int fiducial, ref int x, ref int y) { }
    }

    public class Images
    {
        public void Construct3D(int x, int y, int width, int height) { }
    }
}
