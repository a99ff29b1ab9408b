using System;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace de.BrileTia.UI.Resources
{
    /// <summary>
    /// Loads an assembly's string dictionary <c>&lt;path&gt;&lt;prefix&gt;&lt;culture&gt;.xaml</c>
    /// for the current UI culture (e.g. "Strings_de-de.xaml"), over the dictionary of the default
    /// culture, so that a key missing in one language comes from the default one.
    /// </summary>
    public abstract class DictionaryResourceLoaderBase
    {
        private readonly Assembly assembly;
        private readonly string fileExtension;
        private readonly string path;
        private readonly string prefix;
        private ResourceDictionary resources;

        protected DictionaryResourceLoaderBase(Assembly assembly, string path, string prefix, string fileExtension = null, string defaultCultureName = "de-de")
        {
            this.assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            this.path = path;
            this.prefix = prefix;
            this.fileExtension = fileExtension ?? ".xaml";
            DefaultCultureName = defaultCultureName;
        }

        public string DefaultCultureName { get; }

        /// <summary>
        /// The default culture's dictionary with the current culture's merged over it.
        /// </summary>
        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                {
                    var merged = new ResourceDictionary();
                    var current = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
                    foreach (var culture in current == DefaultCultureName ? new[] { current } : new[] { DefaultCultureName, current })
                    {
                        var dictionary = TryLoad(culture);
                        if (dictionary != null)
                        {
                            merged.MergedDictionaries.Add(dictionary);
                        }
                    }
                    resources = merged;
                }
                return resources;
            }
        }

        /// <summary>
        /// The text of <paramref name="key"/> formatted with <paramref name="args"/>, or null when
        /// no dictionary holds it.
        /// </summary>
        public string FindString(string key, params object[] args)
        {
            if (!(Resources[key] is string text))
            {
                return null;
            }
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        private ResourceDictionary TryLoad(string culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                return null;
            }
            try
            {
                return new ResourceDictionary { Source = new Uri($"pack://application:,,,/{assembly.GetName().Name};component{path}{prefix}{culture}{fileExtension}", UriKind.Absolute) };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
