namespace AlbeLix.Models
{
    /// <summary>
    /// What the application is (name, maker, version) and which edition features it has.
    /// </summary>
    public class AppInformation
    {
        public string AppName { get; set; }
        public string Title { get; set; }
        public string CompanyName { get; set; }
        public double Version { get; set; }
        public Purpose Purpose { get; set; }
        public Features Features { get; set; } = new Features();

        /// <summary>
        /// True when a debugger is attached or the app was started with the /debug switch.
        /// </summary>
        public bool DebugMode { get; set; }
    }
}
