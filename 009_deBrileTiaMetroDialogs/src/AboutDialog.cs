using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using de.BrileTia.Core;
using de.BrileTia.Core.UI;
using de.BrileTia.UI;
using MahApps.Metro.Controls;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// One assembly as the About dialog shows it.
    /// </summary>
    public interface IAboutAssembly : IComparable<IAboutAssembly>, IComparable
    {
        AssemblyName AssemblyName { get; }

        IEnumerable<IAboutAssemblyInfo> Infos { get; }

        string Product { get; }
    }

    /// <summary>
    /// A named value of an assembly's About information.
    /// </summary>
    public class AboutAssemblyInfo : IAboutAssemblyInfo
    {
        public AboutAssemblyInfo(string name, object value)
        {
            this.NameText = name;
            this.Value = value;
        }

        public virtual string Name => this.NameText;

        public object Value { get; }

        protected string NameText { get; }

        /// <summary>
        /// By name with the current culture's rules; null sorts first.
        /// </summary>
        public int CompareTo(IAboutAssemblyInfo other) => other == null ? 1 : string.Compare(Name, other.Name, StringComparison.CurrentCulture);

        int IComparable.CompareTo(object obj) => CompareTo(obj as IAboutAssemblyInfo);
    }

    /// <summary>
    /// The value of an assembly attribute, named by a text of the dialogs' strings.
    /// </summary>
    public class AboutAssemblyInfoFromAttribute<T> : AboutAssemblyInfo
        where T : Attribute
    {
        private AboutAssemblyInfoFromAttribute(string nameResourceKey, object value) : base(nameResourceKey, value)
        {
        }

        /// <summary>
        /// The text of the name's resource key, or the key when there is none.
        /// </summary>
        public override string Name => StringResourceLoader.Instance.FindString(this.NameText) ?? this.NameText;

        public static AboutAssemblyInfoFromAttribute<T> CreateWithNameFromResourceKey(T attribute, string nameResourceKey, Func<T, object> getValue)
        {
            return new AboutAssemblyInfoFromAttribute<T>(nameResourceKey, getValue(attribute));
        }
    }

    /// <summary>
    /// An <see cref="AssemblyMetadataAttribute"/>: its key and value.
    /// </summary>
    public class AboutAssemblyInfoFromAssemblyMetadataAttribute : AboutAssemblyInfo
    {
        public AboutAssemblyInfoFromAssemblyMetadataAttribute(AssemblyMetadataAttribute attribute) : base(attribute.Key, attribute.Value)
        {
        }
    }

    /// <summary>
    /// A licence text downloaded from its address when it is first read.
    /// </summary>
    public class AboutAssemblyLicenseFromURI : AsyncLazyBase<string>
    {
        public AboutAssemblyLicenseFromURI(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; }

        public static implicit operator AboutAssemblyLicenseFromURI(Uri uri) => new AboutAssemblyLicenseFromURI(uri);

        protected override string Load()
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(this.Uri);
            }
        }
    }

    /// <summary>
    /// Lists the loaded assemblies with their information and licences, one tab each.
    /// </summary>
    public class AboutDialog : MetroDialogBase
    {
        public AboutDialog()
        {
            this.Title = StringResourceLoader.Instance.FindString("about");
            this.Libraries = new AsyncLazy<IEnumerable<IAboutAssembly>>(LoadLibraries);
        }

        public AsyncLazy<IEnumerable<IAboutAssembly>> Libraries { get; }

        protected override bool AllowShow => true;

        protected override bool AllowShowDialog => true;

        protected override MetroWindow GetDialogInstance()
        {
            return new AboutDialogWindow(this);
        }

        private static IEnumerable<IAboutAssembly> LoadLibraries()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                            .Where(a => !a.IsDynamic)
                            .Select(a => (IAboutAssembly)new AboutAssembly(a))
                            .OrderBy(a => a)
                            .ToList();
        }
    }
}
