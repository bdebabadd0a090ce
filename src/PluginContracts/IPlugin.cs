namespace PluginContracts
{
    /// <summary>
    /// A CAD converter plug-in. PluginName is also the resource key of its button label.
    /// </summary>
    public interface IPlugin
    {
        string PluginName { get; }

        /// <summary>
        /// The plug-in's screen, a UIElement; the same instance on every call.
        /// </summary>
        IConvertorGui ConvertorGui { get; }
    }
}
