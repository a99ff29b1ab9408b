using System;

namespace de.BrileTia.Core.UI
{
    /// <summary>
    /// One named row of an assembly's About information.
    /// </summary>
    public interface IAboutAssemblyInfo : INameAndValue, IComparable, IComparable<IAboutAssemblyInfo>
    {
    }

    public interface IAboutAssemblyInfo<out T> : IAboutAssemblyInfo, INameAndValue<T>
    {
    }
}
