namespace JPGui.CustomUC.Imager
{
    /// <summary>
    /// One row of the Component Browser list.
    /// </summary>
    public class ComponentBrowserVM
    {
    }
}
