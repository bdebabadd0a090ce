// Stand-in for the AOI inspection engine (the V510 machine and its AOInEngine). The real engine
// drives the stage, the cameras and the inspection; this stand-in only lets EvtaRix run without
// it. What it reports comes from V510Machine.xml beside this assembly (see V510MachineSetting).
namespace JPBusinessLayerM.Application
{
    using V510Com.Wrapper;

    /// <summary>
    /// The engine the program talks to.
    /// </summary>
    public class V510Machine
    {
        private static V510Machine _instance;

        private V510Machine()
        {
            V510ComWrapper = new V510ComWrapper(V510MachineSetting.Load());
            ImageStore = new ImageStore(V510ComWrapper);
        }

        public static V510Machine Instance
        {
            get { return _instance ?? (_instance = new V510Machine()); }
        }

        public V510ComWrapper V510ComWrapper { get; private set; }

        public ImageStore ImageStore { get; private set; }
    }
}
