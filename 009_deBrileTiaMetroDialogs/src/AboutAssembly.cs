/*
 * Builds the about-box data for one loaded assembly: its name, product text, a list of info
 * entries taken from its custom attributes, and an optional license loaded from a URI. Infos and
 * License are filled lazily on first read and can be replaced later through their setters, which
 * raise change notifications. Attribute values become info entries through TryAddInfo, and the
 * license is picked from a shared static table keyed first by product name and then by assembly
 * name. Instances sort by assembly name through CompareTo.
 */
using de.BrileTia.Core;
using de.BrileTia.Core.UI;
using de.BrileTia.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace de.BrileTia.Metro.Dialogs
{
    public sealed class AboutAssembly : NotifyBase, IAboutAssembly
    {
        /// <summary>
        /// Shared by all instances and created on first use of LicenseUriLookup, so the table is
        /// built only once.
        /// </summary>
        private static Dictionary<string, AboutAssemblyLicenseFromURI> _LicenseURILookup;

        private ObservableCollection<IAboutAssemblyInfo> _Infos;
        private AsyncLazyBase<string> _License;

        /// <summary>
        /// Product and TryLookupLicense both check for a null AssemblyProductAttribute, so an
        /// assembly without a product attribute still works.
        /// </summary>
        public AboutAssembly(Assembly assembly)
        {
            Assembly = assembly;
            AssemblyName = assembly.GetName();
            AssemblyProductAttribute att;

            assembly.TryGetAttribute(out att);
            AssemblyProductAttribute = att;
        }

        public static Dictionary<string, AboutAssemblyLicenseFromURI> LicenseUriLookup
        {
            get
            {
                if (_LicenseURILookup == null)
                {
                    // Each entry passes a Uri where an AboutAssemblyLicenseFromURI is expected, so
                    // the collection initializer depends on an implicit conversion from Uri to
                    // that type.
                    _LicenseURILookup = new Dictionary<string, AboutAssemblyLicenseFromURI>
                    {
                        { "ControlzEx", new Uri(@"https://raw.githubusercontent.com/ControlzEx/ControlzEx/main/LICENSE") },
                        { "MahApps.Metro", new Uri(@"https://raw.githubusercontent.com/MahApps/MahApps.Metro/main/LICENSE") },
                        { "MahApps.Metro.IconPacks", new Uri(@"https://raw.githubusercontent.com/MahApps/MahApps.Metro.IconPacks/main/LICENSE") },
                        { "Microsoft.Xaml.Behaviors", new Uri(@"https://raw.githubusercontent.com/microsoft/XamlBehaviors/master/LICENSE") },
                        { "Json.NET", new Uri(@"https://raw.githubusercontent.com/JamesNK/Newtonsoft.Json/master/LICENSE.md") },
                    };
                }

                return _LicenseURILookup;
            }
        }

        public Assembly Assembly { get; }
        public AssemblyName AssemblyName { get; }
        public AssemblyProductAttribute AssemblyProductAttribute { get; }

        public ObservableCollection<IAboutAssemblyInfo> Infos
        {
            get
            {
                // The list is built only on the first get; later reads return the same collection
                // unless the setter replaces it.
                if (_Infos == null)
                {
                    _Infos = new ObservableCollection<IAboutAssemblyInfo>();
                    foreach (var item in Assembly.GetCustomAttributes())
                    {
                        IAboutAssemblyInfo info;

                        // Attributes that already implement IAboutAssemblyInfo are added unchanged
                        // and skip the checks below. Metadata attributes are wrapped without the
                        // empty-value check that TryAddInfo applies.
                        if ((info = item as IAboutAssemblyInfo) != null)
                        {
                            _Infos.Add(info);
                        }
                        else
                        {
                            AssemblyMetadataAttribute metdataAttribute;

                            if ((metdataAttribute = item as AssemblyMetadataAttribute) != null)
                            {
                                _Infos.Add(new AboutAssemblyInfoFromAssemblyMetadataAttribute(metdataAttribute));
                            }
                            else if (!TryAddInfo<AssemblyCompanyAttribute>(_Infos, item, "company", (i) => i.Company))
                            {
                                if (!TryAddInfo<AssemblyConfigurationAttribute>(_Infos, item, "configuration", (i) => i.Configuration))
                                {
                                    if (!TryAddInfo<AssemblyCultureAttribute>(_Infos, item, "culture", (i) => i.Culture))
                                    {
                                        if (!TryAddInfo<AssemblyDefaultAliasAttribute>(_Infos, item, "alias", (i) => i.DefaultAlias))
                                        {
                                            if (!TryAddInfo<AssemblyDescriptionAttribute>(_Infos, item, "description", (i) => i.Description))
                                            {
                                                if (!TryAddInfo<AssemblyFileVersionAttribute>(_Infos, item, "version", (i) => i.Version))
                                                {
                                                    if (!TryAddInfo<AssemblyInformationalVersionAttribute>(_Infos, item, "informalVersion", (i) => i.InformationalVersion))
                                                    {
                                                        if (!TryAddInfo<AssemblyProductAttribute>(_Infos, item, "product", (i) => i.Product))
                                                        {
                                                            if (!TryAddInfo<AssemblyTitleAttribute>(_Infos, item, "title", (i) => i.Title))
                                                            {
                                                                TryAddInfo<AssemblyTrademarkAttribute>(_Infos, item, "trademark", (i) => i.Trademark);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }                           
                        }
                    }
                }
                return _Infos;
            }
            set
            {
                _Infos = value;
                RaisePropertyChanged(nameof(Infos));
            }
        }

        public AsyncLazyBase<string> License
        {
            get
            {
                AboutAssemblyLicenseFromURI aboutAssemblyLicenseFromURI;

                // If the lookup fails, _License stays null and the lookup runs again on the next
                // read. A value set through the setter is never overwritten here.
                if (_License == null && TryLookupLicense(out aboutAssemblyLicenseFromURI))
                {
                    _License = aboutAssemblyLicenseFromURI;
                }

                return _License;
            }
            set
            {
                _License = value;
                RaisePropertyChanged(nameof(License));
            }
        }

        /// <summary>
        /// Falls back to the assembly's simple name when there is no product attribute or its
        /// Product is null.
        /// </summary>
        public string Product => AssemblyProductAttribute?.Product ?? AssemblyName.Name;

        IEnumerable<IAboutAssemblyInfo> IAboutAssembly.Infos => Infos;

        /// <summary>
        /// Returns -1 for null, so null entries sort after every assembly. Otherwise it uses
        /// culture-sensitive string ordering of assembly names, so "Alpha" against "Beta" gives a
        /// negative result.
        /// </summary>
        public int CompareTo(IAboutAssembly other)
        {
            if (other == null)
            {
                return -1;
            }

            return AssemblyName.Name.CompareTo(other.AssemblyName.Name);
        }

        /// <summary>
        /// Any object that is not an AboutAssembly becomes null here and so compares as -1.
        /// </summary>
        int IComparable.CompareTo(object obj) => CompareTo(obj as AboutAssembly);

        /// <summary>
        /// Adds an entry only when item is a T whose extracted value is non-null and, for strings,
        /// not blank; for example, an empty description yields false and nothing is added. The
        /// entry's value delegate ignores its argument and calls getValue on the captured attribute
        /// each time it is read.
        /// </summary>
        private static bool TryAddInfo<T>(ObservableCollection<IAboutAssemblyInfo> list, Attribute item, string nameResourceKey, Func<T, object> getValue)
            where T : Attribute
        {
            object value;

            if (!(item is T attribute))
            {
                return false;
            }

            value = getValue(attribute);
            if (value == null)
            {
                return false;
            }

            if (value is string strValue && string.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }

            AboutAssemblyInfo info;

            info = AboutAssemblyInfoFromAttribute<T>.CreateWithNameFromResourceKey(attribute,
                                                                                        nameResourceKey,
                                                                                        (a) => getValue(attribute));

            list.Add(info);

            return true;
        }

        /// <summary>
        /// The product name is tried first. If that key is missing, the assembly's simple name is
        /// tried. The out value comes from whichever lookup runs last.
        /// </summary>
        private bool TryLookupLicense(out AboutAssemblyLicenseFromURI result)
        {
            if (AssemblyProductAttribute != null && LicenseUriLookup.TryGetValue(AssemblyProductAttribute.Product, out result))
            {
                return true;
            }

            return LicenseUriLookup.TryGetValue(AssemblyName.Name, out result);
        }
    }
}
