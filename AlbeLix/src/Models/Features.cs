namespace AlbeLix.Models
{
    /// <summary>
    /// Edition switches of an application.
    /// </summary>
    public class Features
    {
        public bool Advertisements { get; set; }
        public bool TipScreen { get; set; }
        public bool LiteRegistration { get; set; }
        public bool Expires { get; set; }
    }
}
