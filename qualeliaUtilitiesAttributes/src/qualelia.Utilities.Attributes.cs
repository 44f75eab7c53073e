/*
 * Declares attributes and enums that configure mapping, DTO formats, hubs, proto and TypeScript
 * output, and property descriptions, plus three resolver interfaces. Each attribute only stores
 * its constructor arguments or settable properties and has no behaviour of its own, so any effect
 * comes from code that reads them. Several mapping attributes allow multiple instances, so one
 * type can carry many targets, property paths or resolvers. The resolver interfaces differ only in
 * what Resolve receives: the source alone, the source and a context, or the source, destination
 * and context.
 */
using System;

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// AllowMultiple lets one type name several target types, with each instance holding one
    /// TargetType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class QualeliaMapperAttribute : Attribute
    {
        public Type TargetType { get; }
        public QualeliaMapperAttribute(Type targetType)
        {
            // The constructor stores the Type as given and does no null check.
            TargetType = targetType;
        }
    }

    /// <summary>
    /// This mirrors QualeliaMapperAttribute with a source type, but unlike it cannot be placed on
    /// interfaces.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class QualeliaMapperFromAttribute : Attribute
    {
        public Type SourceType { get; }
        public QualeliaMapperFromAttribute(Type sourceType)
        {
            SourceType = sourceType;
        }
    }
    
    /// <summary>
    /// Applies only to mapping; QualeliaDtoIgnore and QualeliaIgnore are separate markers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class QualeliaMapperIgnoreAttribute : Attribute
    {

    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class QualeliaDtoAssemblyDefaultsAttribute : Attribute
    {
        /// <summary>
        /// Both flags default to false, so nothing is disabled unless a flag is set as a named
        /// argument.
        /// </summary>
        public bool DisableMessagePack { get; set; }
        public bool DisableJson { get; set; }

    }
    
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Field)]
    public sealed class QualeliaDtoAttribute : Attribute
    {

        public QualeliaDtoFormats Formats { get; }

        public QualeliaDtoAttribute(QualeliaDtoFormats formats = QualeliaDtoFormats.Both)
        {
            Formats = formats;
        }
    }
    
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class QualeliaDtoIgnoreAttribute : Attribute
    {
    }
    
    /// <summary>
    /// There are no members, so only the attribute's presence on a class or struct carries meaning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class QualeliaDtoDiscriminatorAttribute : Attribute
    {

    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class QualeliaIgnoreAttribute : Attribute
    {
    }
    

}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// With Inherited = false, lookups that include inherited attributes do not see a base class's
    /// path attributes on a derived class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    public sealed class QualeliaMapperPropertyAttribute : Attribute
    {
        public string[] SourcePath { get; }
        public string Target { get; set; }

        /// <summary>
        /// A single-string call binds here, because C# prefers the normal form over the expanded
        /// params form. For example, ("Name") gives a SourcePath of {"Name"}.
        /// </summary>
        public QualeliaMapperPropertyAttribute(string sourcePath)
        {
            SourcePath = new[] {sourcePath};
        }

        /// <summary>
        /// ("Address", "City") gives {"Address", "City"}, and the array is assigned without a copy.
        /// With no arguments, SourcePath is an empty array.
        /// </summary>
        public QualeliaMapperPropertyAttribute(params string[] sourcePath)
        {
            SourcePath = sourcePath;
        }
    }

    /// <summary>
    /// All four properties are optional named arguments that stay null unless set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    public sealed class QualeliaMapperDictionaryAttribute : Attribute
    {
        public string Target { get; set; }
        public Type Element { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// Unlike the other mapper attributes, this one can also sit on fields and properties; Target
    /// stays null unless it is named.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class QualeliaMapperResolveAttribute : Attribute
    {
        public Type ResolverType { get; }
        
        public string Target { get; set; }
        public object[] Args { get; }

        /// <summary>
        /// Args keeps the extra constructor arguments in order and is an empty array when none are
        /// given.
        /// </summary>
        public QualeliaMapperResolveAttribute(Type resolverType, params object[] args)
        {
            ResolverType = resolverType;
            Args = args;
        }
    }

    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
    public sealed class QualeliaMapperContextAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
    public sealed class QualeliaMapperBeforeAttribute : Attribute
    {
        public string MethodName { get; }

        /// <summary>
        /// Only the name string is stored, and the constructor does not check that a method with
        /// that name exists.
        /// </summary>
        public QualeliaMapperBeforeAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class QualeliaHubAttribute : Attribute
    {
        public QualeliaHubAttribute(string hubPath)
        {
            HubUrl = hubPath;
            // 1024 * 64 gives a default of 65536. TransportMaxBufferSize has a public setter, so a
            // named argument can replace it, and EnableAuthentification stays false unless set.
            TransportMaxBufferSize = 1024 * 64;
        }

        public string HubUrl { get; }
        public long TransportMaxBufferSize { get; set; }
        public bool EnableAuthentification { get; set; }
    }
}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// Only one instance is allowed per class, and it is not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class QualeliaHubClientAttribute : Attribute
    {
        public QualeliaHubClientAttribute(string hubPath, Type serverInterface)
        {
            HubPath = hubPath;
            ServerInterface = serverInterface;
        }

        public string HubPath { get; }
        public Type ServerInterface { get; }
    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class QualeliaHubPrivateAttribute : Attribute
    {
        public QualeliaHubPrivateAttribute()
        {
        }
    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
    public sealed class QualeliaProtoAttribute : Attribute
    {
        public QualeliaProtoAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Field)]
    public sealed class QualeliaPDOAttribute : Attribute
    {
    }
}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// The two constructors are exclusive: one sets Type and leaves Generic null, the other sets
    /// Generic and leaves Type null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = true)]
    public sealed class QualeliaPropAttribute : Attribute
    {
        public string Key { get; }
        public Type Type { get; }
        public string Generic { get; }
        public bool IsNullable { get; }


        /// <summary>
        /// For example, ("Id", typeof(int)) gives Type int, Generic null and IsNullable false.
        /// </summary>
        public QualeliaPropAttribute(string key, Type type, bool isNullable = false)
        {
            Key = key;

            Type = type;
            IsNullable = isNullable;
        }

        public QualeliaPropAttribute(string key, string generic, bool isNullable = false)
        {
            Key = key;

            Generic = generic;
            IsNullable = isNullable;
        }
    }
}

namespace qualelia.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class QualeliaTSAttribute : Attribute
    {
        public QualeliaTSAttribute(TypeScriptOptions options)
        {
            Options = options;
        }

        public TypeScriptOptions Options { get; }
    }
}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// Both is 0, so default(QualeliaDtoFormats) and the attribute's default argument both mean
    /// both formats.
    /// </summary>
    public enum QualeliaDtoFormats
    {
        Both,
        /// <summary>
        /// MessagePack and Json are implicitly 1 and 2; they are plain values, not flags, so a
        /// single setting cannot select just two of them as a combination.
        /// </summary>
        MessagePack,
        Json
    }
}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// Values combine bitwise: Guard | Create is 3 and requests both, while None (0) requests
    /// neither.
    /// </summary>
    [Flags]
    public enum TypeScriptOptions
    {
        None = 0,
        Guard = 1,
        Create = 2
    }
}

namespace qualelia.Utilities.Attributes
{
    /// <summary>
    /// The variance lets a resolver taking object as TSource stand in where a more specific source
    /// type is expected.
    /// </summary>
    public interface IQualeliaValueResolver<in TSource, out TValue>
    {
        public TValue Resolve(TSource source);
    }

    public interface IQualeliaContextResolver<in TSource, out TValue>
    {
        /// <summary>
        /// Because Resolve is generic in TContext, an implementation must accept whatever context
        /// type the caller chooses.
        /// </summary>
        public TValue Resolve<TContext>(TSource source, TContext context);
    }

    public interface IQualeliaContextResolver<in TSource, in TDest, out TValue>
    {
        /// <summary>
        /// This variant also receives the destination, which is contravariant like the source.
        /// </summary>
        public TValue Resolve<TContext>(TSource source, TDest dest, TContext context);
    }
}
