/*
 * An assembly- or module-level attribute that carries one named build value. The value either has
 * a predefined BuildInfoType, whose description supplies the name, or is a Custom entry with an
 * explicit name. Entries sort by name.
 */
namespace de.BrileTia.Core
{
    using de.BrileTia.Core.UI;
    using System;

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module, Inherited=true, AllowMultiple=true)]
    public class BuildInfoAttibute : Attribute, IAboutAssemblyInfo<string>, IAboutAssemblyInfo, INameAndValue, IName, IValueReadOnly, IComparable, IComparable<IAboutAssemblyInfo>, INameAndValue<string>, IValueReadOnly<string>
    {
        private readonly string _Name;

        public BuildInfoAttibute(string name, string value) : this(BuildInfoType.Custom, name, value)
        {
        }

        public BuildInfoAttibute(BuildInfoType type, string value) : this(type, null, value)
        {
        }

        protected BuildInfoAttibute(BuildInfoType type, string name, string value)
        {
            // Blank or whitespace-only names become null, so Name falls back to the type's
            // description instead of showing empty text.
            if (string.IsNullOrWhiteSpace(name))
            {
                name = null;
            }
            // A Custom type has no description to fall back on, so it needs a real name.
            if ((type == BuildInfoType.Custom) && (name == null))
            {
                throw new ArgumentException($"{"type"} is {BuildInfoType.Custom} and {"name"} is null!");
            }
            this.InfoType = type;
            this._Name = name;
            this.Value = value;
        }

        /// <summary>
        /// A null other yields int.MinValue, which ranks this instance before it.
        /// </summary>
        public int CompareTo(IAboutAssemblyInfo other) => 
            (other == null) ? -2147483648 : this.Name.CompareTo(other.Name);

        int IComparable.CompareTo(object obj) =>
            this.CompareTo(obj as IAboutAssemblyInfo);

        public BuildInfoType InfoType { get; }

        /// <summary>
        /// An explicit name wins. Without one, the InfoType's description is used.
        /// </summary>
        public string Name =>
            this._Name ?? this.InfoType.GetDescription(false);

        public string Value { get; }

        object IValueReadOnly.Value =>
            this.Value;
    }
}
