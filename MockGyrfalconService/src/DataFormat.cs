namespace MockGyrfalconService
{
    /// <summary>
    /// One activity row of MockData.txt: rank, time spent, activity, document, overview,
    /// category and productivity, in that order.
    /// </summary>
    public class DataFormat
    {
        public int Rank { get; set; }
        public long TimeSpent { get; set; }
        public string Activity { get; set; }
        public string Document { get; set; }
        public string Overview { get; set; }
        public string Category { get; set; }
        public int Productivity { get; set; }
    }
}
