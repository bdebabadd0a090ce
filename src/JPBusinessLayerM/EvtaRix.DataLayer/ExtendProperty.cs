namespace EvtaRix.DataLayer
{
    /// <summary>
    /// One extended property of a component: a column header and its value.
    /// </summary>
    public class ExtendProperty
    {
        public string Header { get; set; }
        public string Value { get; set; }
    }
}
