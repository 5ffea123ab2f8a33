namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Marks the view model that AppBootstrapper shows as the root view.
    /// </summary>
    public interface IShell
    {
    }
}
