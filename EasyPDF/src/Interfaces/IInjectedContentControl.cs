namespace EasyPDF.Interfaces
{
    /// <summary>
    /// Marks the control that the main view shows in its injected content area (advertisements,
    /// or a placeholder when there are none).
    /// </summary>
    public interface IInjectedContentControl
    {
    }
}
