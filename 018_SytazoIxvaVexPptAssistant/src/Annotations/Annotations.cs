using System;
#pragma warning disable 1591
namespace Sytazo.IxvaVex.PptAssistant.Annotations {

    #region Note: JetBrains annotations

    /// <summary>
    /// For code analysis only: marks a LINQ-style method that passes a sequence through without
    /// enumerating it. It has no effect at runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LinqTunnelAttribute : Attribute { public LinqTunnelAttribute() { } }

    /// <summary>
    /// Tells analyzers that the method does not enumerate this argument, so passing it here raises
    /// no multiple-enumeration warning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NoEnumerationAttribute : Attribute { public NoEnumerationAttribute() { } }


    /// <summary>
    /// Indicates that the specified string parameter is expected to be a regular expression pattern.
    /// </summary>
    /// <example><code>
    /// public Regex CreateRegex([RegexPattern] string pattern) => new Regex(pattern ?? ".*");
    ///
    /// CreateRegex("*"); // Warning: Not a valid regular expression pattern
    /// </code></example>
    [AttributeUsage(
        AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class
        RegexPatternAttribute : Attribute {
        public RegexPatternAttribute() { }
    }

    /// <summary>
    /// Allowed on classes only. It marks a class as an items control so XAML analysis can resolve
    /// the bindings and styles of its items.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class
        XamlItemsControlAttribute : Attribute { public XamlItemsControlAttribute() { } }

    /// <summary>
    /// Marks the property that holds the binding used for each item of an items control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class
        XamlItemBindingOfItemsControlAttribute : Attribute { public XamlItemBindingOfItemsControlAttribute() { } }

    /// <summary>
    /// Marks the property that holds the style applied to each item of an items control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class
        XamlItemStyleOfItemsControlAttribute : Attribute { public XamlItemStyleOfItemsControlAttribute() { } }

    /// <summary>
    /// Makes XAML analysis assume OneWay binding for this member when the markup names no mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class
        XamlOneWayBindingModeByDefaultAttribute : Attribute { public XamlOneWayBindingModeByDefaultAttribute() { } }

    /// <summary>
    /// Makes XAML analysis assume TwoWay binding for this member when the markup names no mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class
        XamlTwoWayBindingModeByDefaultAttribute : Attribute { public XamlTwoWayBindingModeByDefaultAttribute() { } }

    /// <summary>
    /// AllowMultiple lets one control class declare several tag name and child type pairs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class
        AspChildControlTypeAttribute : Attribute {
        /// <summary>
        /// Both arguments are stored as given. NotNull is only an analyzer hint, so nothing rejects
        /// null at runtime.
        /// </summary>
        public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType) {
            TagName = tagName;
            ControlType = controlType;
        }

        [NotNull]
        public string TagName { get; }

        [NotNull]
        public Type ControlType { get; }
    }

    /// <summary>
    /// Indicates that specified method takes property name of a (PHP/ASP.NET) control as a data field. It is intended for data binding methods.
    /// </summary>
    /// <example><code>
    ///  [AspDataField]
    ///  public string ProvideStringPropertyName() =&gt; ...
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class AspDataFieldAttribute : Attribute { public AspDataFieldAttribute() { } }

    /// <summary>
    /// Indicates that specified method takes property names of a (PHP/ASP.NET) control as a data field. It is intended for data binding methods.
    /// </summary>
    /// <example><code>
    /// [AspDataFields]
    /// public string[] ProvideControlStringPropertyNames() =&gt; ...
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class AspDataFieldsAttribute : Attribute { public AspDataFieldsAttribute() { } }

    /// <summary>
    /// Indicates that specified property takes a name of a control. It is intended for setup methods.
    /// </summary>
    /// <example><code>
    /// [AspMethodProperty] public string MethodName { get; set; }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class
        AspMethodPropertyAttribute : Attribute { public AspMethodPropertyAttribute() { } }

    /// <summary>
    /// AllowMultiple so that each required attribute name gets its own instance on the class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspRequiredAttributeAttribute : Attribute {
        /// <summary>
        /// The name is stored as given. NotNull is not checked at runtime.
        /// </summary>
        public AspRequiredAttributeAttribute([NotNull] string attribute) { Attribute = attribute; }

        [NotNull]
        public string Attribute { get; }
    }

    /// <summary>
    /// Marks a property that holds a control type. Only properties may carry it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class
        AspTypePropertyAttribute : Attribute {
        /// <summary>
        /// Set to false to disable control constructor generation.
        /// </summary>
        public bool CreateConstructorReferences { get; }

        /// <summary>
        /// The value is fixed at construction because the property has no setter.
        /// </summary>
        public AspTypePropertyAttribute(bool createConstructorReferences) {
            CreateConstructorReferences = createConstructorReferences;
        }
    }

    /// <summary>
    /// Razor directive to add namespace to all razor pages.
    /// </summary>
    /// <example><code>
    /// [assembly:RazorImportNamespace("My.Custom.Namespace")]
    /// </code></example>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : Attribute {
        public RazorImportNamespaceAttribute([NotNull] string name) { Name = name; }

        [NotNull]
        public string Name { get; }
    }

    /// <summary>
    /// Razor directive to add to all razor pages.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorDirectiveAttribute : Attribute {
        public RazorDirectiveAttribute([NotNull] string directive) { Directive = directive; }

        [NotNull]
        public string Directive { get; }
    }

    /// <summary>
    /// Indicates that method is pure Razor custom helper method similar to "Html.*" 
    /// and should be formatted as inline markup.
    /// </summary>
    /// <example><code>
    /// @MyHelper.Table(...) // Was formatted to block markup before
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class
        RazorHelperCommonAttribute : Attribute { public RazorHelperCommonAttribute() { } }

    /// <summary>
    /// Indicates that property is special Razor property used for Razor layouts.
    /// </summary>
    /// <example><code>
    /// [RazorLayout] public object Layout { get; set; }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute { public RazorLayoutAttribute() { } }

    /// <summary>
    /// Razor method for emitting regular text used by "Output.*" family methods similar to Response.Write. 
    /// Method should have single parameter with payload. Any other logic should be avoided as this method may not be called by Razor engine. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class
        RazorWriteLiteralMethodAttribute : Attribute {
        public RazorWriteLiteralMethodAttribute() { }
    }

    /// <summary>
    /// Similar to <see cref="RazorWriteLiteralMethodAttribute"/>, but designated for methods processing markup expression.
    /// Should have one parameter with markup expression.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class
        RazorWriteMethodAttribute : Attribute { public RazorWriteMethodAttribute() { } }

    /// <summary>
    /// Designates string parameter with pure markup used with <see cref="RazorWriteMethodAttribute"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class
        RazorWriteMethodParameterAttribute : Attribute {
        public RazorWriteMethodParameterAttribute() { }
    }

    /// <summary>
    /// Indicates that specified parameter is regular expression pattern for url route. 
    /// Can be applied to properties, fields and parameters. 
    /// </summary>
    /// <example><code>
    /// public void MapRoute([RouteTemplate] string urlTemplate) => ...
    /// 
    /// MapRoute("text text text"); // Warning: Not a valid route template
    /// </code></example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class RouteTemplateAttribute : Attribute { public RouteTemplateAttribute() { } }

    /// <summary>
    /// Indicates that specified class is a route parameter constraint with the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RouteParameterConstraintAttribute : Attribute {
        /// <summary>
        /// Read-only. Only the constructor sets it.
        /// </summary>
        [NotNull]
        public string ConstraintName { get; }

        /// <summary>
        /// If specified, then constraint has a limited set of possible types
        /// </summary>
        [CanBeNull]
        public Type ProposedType { get; set; }

        /// <summary>
        /// NotNull here is an analyzer hint. A null name is stored unchanged.
        /// </summary>
        public RouteParameterConstraintAttribute([NotNull] string constraintName) { ConstraintName = constraintName; }
    }
    #endregion
}
