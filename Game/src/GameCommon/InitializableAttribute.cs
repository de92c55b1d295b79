using System;

namespace GameCommon
{
    /// <summary>
    /// Specifies that a static constructor for class should be called to initialization of resources.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class )]
    public class InitializableAttribute : Attribute
    {
    }
}
