/*
 * Contract exposing the currently selected application view, which callers can read and set.
 */
using EasyPDF.Model.Enums;

namespace EasyPDF.Interfaces
{
    public interface IViewSelector
    {
        AvailableView SelectedView { get; set; }
    }
}
