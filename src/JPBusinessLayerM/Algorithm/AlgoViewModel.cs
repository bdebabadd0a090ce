namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// The algorithm an algorithm viewer shows.
    /// </summary>
    public class AlgoViewModel
    {
        public Algorithm Algorithm { get; set; }
    }
}
