using System;

namespace qualelia.Attributes
{
    /// <summary>
    /// Names the embedded image that an icon method returns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class IconFileNameIdentifierAttribute : Attribute
    {
        public string FileName { get; }

        public IconFileNameIdentifierAttribute(string fileName)
        {
            FileName = fileName;
        }
    }
}
