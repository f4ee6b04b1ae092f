using System.Windows;
using System.Windows.Controls;
using EasyPDF.Interfaces;

namespace EasyPDF.View.Controls
{
    /// <summary>
    /// Injected content used when the edition has no advertisements; it shows nothing and takes
    /// no room.
    /// </summary>
    public class PlaceholderControl : UserControl, IInjectedContentControl
    {
        public PlaceholderControl()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
