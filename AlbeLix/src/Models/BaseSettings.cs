/*
 * Persists a settings object as indented JSON at FilePath and reads it back with Load, which
 * records the path so a later Save writes to the same file.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using AlbeLix.Interfaces;

namespace AlbeLix.Models
{
    /// <summary>
    /// Settings kept as a JSON file at a path; the public properties of the derived class are
    /// what is stored.
    /// </summary>
    public abstract class BaseSettings : ISettings
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };

        /// <summary>
        /// Left out of the JSON, so the file never stores its own location.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; private set; }

        protected BaseSettings()
        {
        }

        protected BaseSettings(string path)
        {
            FilePath = path;
        }

        public void Save()
        {
            // Save needs FilePath, set by the path constructor or by Load; a missing folder is
            // created first.
            var directory = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            // Serializing with GetType() rather than BaseSettings writes the derived class's
            // properties.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this, GetType(), Options));
        }

        public static T Load<T>(string path) where T : BaseSettings
        {
            var settings = JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options);
            if (settings != null)
                settings.FilePath = path;
            return settings;
        }
    }
}
