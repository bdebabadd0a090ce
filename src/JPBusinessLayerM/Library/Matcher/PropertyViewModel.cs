namespace JPBusinessLayerM.Library.Matcher
{
    /// <summary>
    /// A property a matcher control edits (MatcherString, MatcherRangeInt); the controls read
    /// nothing from it yet.
    /// </summary>
    public class PropertyViewModel
    {
    }
}
