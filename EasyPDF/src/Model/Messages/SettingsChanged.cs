namespace EasyPDF.Model.Messages
{
    /// <summary>
    /// Request to commit changes done in <see cref="IAvailableView.ViewSettings"/> to <see cref="IEasyPDFSettings"/>.
    /// </summary>
    public sealed class SettingsChanged
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsChanged()
        {

        }
    }
}
