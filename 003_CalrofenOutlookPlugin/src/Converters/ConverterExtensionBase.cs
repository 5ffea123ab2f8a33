using Caliburn.Micro;
using System;
using System.Windows.Markup;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// Base markup extension class to make writing XAML markup extensions
    /// for Caliburn.Micro IoC converters simpler.
    /// </summary>
    /// <typeparam name="T">The converter type.</typeparam>
    public abstract class ConverterExtensionBase<T> : MarkupExtension
        where T : class
    {
        /// <summary>
        /// Returns converter instance registered within <see cref="Caliburn.Micro.IoC"/> container.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Resolves from the container on each use, so the instance follows its registration in
            // ConvertersModule.
            return IoC.Get<T>(null);
        }
    }
}
