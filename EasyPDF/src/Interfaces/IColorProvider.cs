/*
 * Contract for getting the next brush, optionally for an id, and handing back a brush that is no
 * longer used.
 */
using System.Windows.Media;

namespace EasyPDF.Interfaces
{
    public interface IColorProvider
    {
        Brush GetNextUniqueColor(string id = null);
        void RequeueUnusedColor(Brush brush);
    }
}
