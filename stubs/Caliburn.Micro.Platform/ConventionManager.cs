// Stand-in for Caliburn.Micro's WPF platform part: ConventionManager (which property of an element type binds
// to the model, and which event calls a model method), the view lookup by the ViewModels -> Views naming
// convention, and the binding of a view's x:Name elements to its model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ConventionManager
    {
        private class ElementConvention
        {
            public DependencyProperty Property;
            public string Parameter, Event;
        }

        private static readonly Dictionary<Type, ElementConvention> Conventions = new Dictionary<Type, ElementConvention>();

        /// <summary>Set on a ContentControl named after a model property: shows the bound model's view as its content.</summary>
        private static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(ConventionManager),
            new PropertyMetadata((d, e) => ((ContentControl)d).Content = e.NewValue == null ? null : ViewFor(e.NewValue)));

        static ConventionManager()
        {
            AddElementConvention<TextBlock>(TextBlock.TextProperty, "Text", null);
            AddElementConvention<TextBox>(TextBox.TextProperty, "Text", null);
            AddElementConvention<DatePicker>(DatePicker.SelectedDateProperty, "SelectedDate", null);
            AddElementConvention<ItemsControl>(ItemsControl.ItemsSourceProperty, "DataContext", null);
            AddElementConvention<Selector>(ItemsControl.ItemsSourceProperty, "SelectedItem", null);
            AddElementConvention<ContentControl>(ContentControl.ContentProperty, "DataContext", null);
            AddElementConvention<ButtonBase>(ContentControl.ContentProperty, "DataContext", "Click");
            AddElementConvention<ToggleButton>(ToggleButton.IsCheckedProperty, "IsChecked", "Click");
            AddElementConvention<MenuItem>(HeaderedItemsControl.HeaderProperty, "DataContext", "Click");
        }

        /// <summary>
        /// Elements of type T (and types derived from it, unless they have their own) bind
        /// bindableProperty to the model property of their name; eventName calls the model method of
        /// their name, passing the element's parameterProperty when the method takes an argument.
        /// </summary>
        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            Conventions[typeof(T)] = new ElementConvention { Property = bindableProperty, Parameter = parameterProperty, Event = eventName };
        }

        /// <summary>
        /// Creates the view of a model: the type named like the model's with "ViewModels" → "Views" and
        /// "ViewModel" → "View", in the model's assembly, bound to the model.
        /// </summary>
        internal static UIElement ViewFor(object model)
        {
            var modelType = model.GetType();
            var viewType = modelType.Assembly.GetType(modelType.FullName.Replace("ViewModels", "Views").Replace("ViewModel", "View"));
            if (viewType == null || viewType == modelType)
                return new TextBlock { Text = "Cannot find view for " + modelType + "." };
            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            view.DataContext = model;
            if (NameScope.GetNameScope(view) is IDictionary<string, object> names)
                foreach (var named in names.ToList())
                    if (named.Value is FrameworkElement element)
                        BindElement(model, element, named.Key);
            (model as IViewAware)?.AttachView(view, null);
            return view;
        }

        private static PropertyInfo Property(Type type, string name) => type?.GetProperties().FirstOrDefault(p => p.Name == name);

        private static ElementConvention Find(Type type)
        {
            for (; type != null; type = type.BaseType)
                if (Conventions.TryGetValue(type, out var convention))
                    return convention;
            return null;
        }

        /// <summary>
        /// A model method "Name_OnEvent(sender, args)" handles the element's event; a model method of the
        /// element's name is called by its convention event (enabled by a "CanName" property);
        /// otherwise the convention property binds to the model property path of the name ("_" → ".").
        /// </summary>
        private static void BindElement(object model, FrameworkElement element, string name)
        {
            var modelType = model.GetType();
            foreach (var elementEvent in element.GetType().GetEvents())
            {
                var handler = modelType.GetMethod(name + "_On" + elementEvent.Name);
                var handlerDelegate = handler == null ? null : Delegate.CreateDelegate(elementEvent.EventHandlerType, model, handler, false);
                if (handlerDelegate != null)
                    elementEvent.AddEventHandler(element, handlerDelegate);
            }

            var convention = Find(element.GetType());
            if (convention == null)
                return;

            var method = modelType.GetMethods().FirstOrDefault(m => m.Name == name);
            var conventionEvent = convention.Event == null ? null : element.GetType().GetEvent(convention.Event);
            if (method != null && conventionEvent != null)
            {
                Action<object, EventArgs> invoke = (s, e) => method.Invoke(model, method.GetParameters().Length == 0
                    ? null : new[] { element.GetType().GetProperty(convention.Parameter)?.GetValue(element) });
                conventionEvent.AddEventHandler(element, Delegate.CreateDelegate(conventionEvent.EventHandlerType, invoke.Target, invoke.Method));
                var guard = Property(modelType, "Can" + name);
                if (guard != null)
                    element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Source = model, Mode = BindingMode.OneWay });
                return;
            }

            PropertyInfo property = null;
            var type = modelType;
            foreach (var part in name.Split('_'))
            {
                property = Property(type, part);
                type = property?.PropertyType;
            }
            if (property == null)
                return;

            var bindable = convention.Property;
            if (bindable == ContentControl.ContentProperty && !(type == typeof(string) || type.IsValueType))
                bindable = ModelProperty;
            element.SetBinding(bindable, new Binding(name.Replace('_', '.'))
            {
                Source = model,
                Mode = property.CanWrite ? BindingMode.Default : BindingMode.OneWay,
                ValidatesOnDataErrors = model is IDataErrorInfo,
                UpdateSourceTrigger = element is TextBox ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.Default
            });

            if (element is Selector)
            {
                var selected = Property(modelType, "Selected" + name) ?? Property(modelType, "Selected" + name.TrimEnd('s'));
                if (selected != null)
                    element.SetBinding(Selector.SelectedItemProperty, new Binding(selected.Name) { Source = model, Mode = BindingMode.TwoWay });
            }
        }
    }
}
