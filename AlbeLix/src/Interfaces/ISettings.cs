namespace AlbeLix.Interfaces
{
    /// <summary>
    /// Settings that can be written back to where they came from.
    /// </summary>
    public interface ISettings
    {
        void Save();
    }
}
