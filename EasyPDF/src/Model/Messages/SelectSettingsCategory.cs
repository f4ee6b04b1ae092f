using EasyPDF.Model.Enums;

namespace EasyPDF.Model.Messages
{
    /// <summary>
    /// Request to select a <see cref="SettingsCategory"/> to show.
    /// </summary>
    public sealed class SelectSettingsCategory
    {
        /// <summary>
        /// <see cref="SettingsCategory"/> to show
        /// </summary>
        public SettingsCategory Category { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="category"></param>
        public SelectSettingsCategory(SettingsCategory category)
        {
            // The category is fixed when the message is created.
            Category = category;
        }
    }
}
