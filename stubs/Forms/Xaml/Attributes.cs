// Stand-in for Xamarin.Forms.Xaml attributes and markup-extension interfaces.
using System;

namespace Xamarin.Forms.Xaml
{
    [Flags] public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed partial class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class XamlFilePathAttribute : Attribute
    {
        /// <summary>
        /// This parameter lacks the [CallerFilePath] attribute that Xamarin.Forms gives it, so an
        /// attribute written with no argument keeps the default instead of receiving the source
        /// file's path.
        /// </summary>
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    public partial interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public partial interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public partial interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    public partial interface IRootObjectProvider
    {
        object RootObject { get; }
    }

    public partial interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
        bool TryResolve(string qualifiedTypeName, out Type type);
    }

    public partial interface IXmlLineInfoProvider
    {
        System.Xml.IXmlLineInfo XmlLineInfo { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed partial class AcceptEmptyServiceProviderAttribute : Attribute { }

    public partial class XamlParseException : Exception
    {
        public XamlParseException(string message, System.Xml.IXmlLineInfo lineInfo, Exception innerException = null)
            : base(lineInfo != null && lineInfo.HasLineInfo() ? $"Position {lineInfo.LineNumber}:{lineInfo.LinePosition}. {message}" : message, innerException)
        {
            XmlInfo = lineInfo;
        }
        internal XamlParseException(string message, System.Xml.IXmlLineInfo lineInfo, Exception innerException, bool located) : base(message, innerException)
        {
            XmlInfo = lineInfo; Located = located;
        }
        internal bool Located { get; }
        public System.Xml.IXmlLineInfo XmlInfo { get; }
    }
}
