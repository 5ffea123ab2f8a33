/*
 * A plain container of settable values for an extended yes/no dialog: title and description texts,
 * an icon, an image name, a check box caption, button captions and tooltips, and a plural
 * localization flag. It holds no logic, so the consumer decides how each value is used.
 */
using System.Drawing;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Dialog options.
    /// </summary>
    public class ExtendedDialogOptions : IExtendedDialogOptions
    {
        public string TitleName { get; set; }

        public string MainDescription { get; set; }

        public string ExtendedDescription { get; set; }

        public string FooterDescription { get; set; }

        public Icon SystemIcon { get; set; }

        public string MainImageName { get; set; }

        public string CheckBoxContent { get; set; }

        public string ButtonYesContent { get; set; }

        public string ButtonNoContent { get; set; }

        public string ButtonYesTooltip { get; set; }

        public string ButtonNoTooltip { get; set; }

        public bool UsePluralLocalization { get; set; }
    }
}
