using System;

namespace Calrofen.OutlookPlugin.Annotations
{
    /// <summary>
    /// Marks a member that is used only by reflection or from outside the code, such as Ribbon
    /// callbacks that Outlook calls by name, so code analysis does not report it as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a value that must never be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
