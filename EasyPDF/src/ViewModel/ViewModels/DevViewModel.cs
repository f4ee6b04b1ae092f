using System.Windows.Media;
using AlbeLix.ViewModels;

namespace EasyPDF.ViewModel.ViewModels
{
    /// <summary>
    /// Developer view: tries out the colour selector and holds the colour picked in it.
    /// </summary>
    public class DevViewModel : BaseViewModel
    {
        private Color _selectedColor = Colors.Black;

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set { SetProperty(ref _selectedColor, value); }
        }
    }
}
