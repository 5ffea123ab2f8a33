/*
 * A XAML markup extension whose ProvideValue always returns null, so any property it is applied to
 * receives null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Binding = System.Windows.Data.Binding;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class ViewModelLocatorExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return null;
        }
    }
}
