// Stand-in for Xamarin.Forms.Xaml (XamlCompilationAttribute, XamlFilePathAttribute, XamlResourceIdAttribute, XamlParseException):
// markers read by nobody at run time but the loader's errors.
using System;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type) { ResourceId = resourceId; Path = path; Type = type; }
        public string ResourceId { get; set; }
        public string Path { get; set; }
        public Type Type { get; set; }
    }

    public class XamlParseException : Exception
    {
        /// <summary>
        /// The message is prefixed with file(line). Xamarin.Forms takes an IXmlLineInfo and
        /// prefixes "Position line:column".
        /// </summary>
        public XamlParseException(string message, string file, int line, Exception inner = null)
            : base($"{file}({line}): {message}", inner) { File = file; Line = line; }
        public string File { get; }
        public int Line { get; }
    }
}
