using System.Resources;

namespace PluginContracts
{
    public delegate void OnFileConvertedHandler(JPBusinessLayerM.Plx.PlxFileParser plxParser);

    /// <summary>
    /// The screen of a converter plug-in: it labels itself from the program's resources and
    /// raises OnFileConverted with each program it converted.
    /// </summary>
    public interface IConvertorGui
    {
        event OnFileConvertedHandler OnFileConverted;

        void SetResourceManager(ResourceManager resourceManager);
    }
}
