using System.Drawing;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Texts and images that configure a dialog derived from BaseDialogViewModel.
    /// </summary>
    public interface IExtendedDialogOptions
    {
        string TitleName { get; }

        string MainDescription { get; }

        string ExtendedDescription { get; }

        string FooterDescription { get; }

        Icon SystemIcon { get; }

        string MainImageName { get; }

        string CheckBoxContent { get; }

        string ButtonYesContent { get; }

        string ButtonNoContent { get; }

        string ButtonYesTooltip { get; }

        string ButtonNoTooltip { get; }

        bool UsePluralLocalization { get; }
    }

    /// <summary>
    /// The button a dialog was closed with. None is the result of a dialog that never closed
    /// through a button.
    /// </summary>
    public enum DialogSimpleResult
    {
        None,
        Ok,
        Yes,
        No,
        Cancel
    }
}
