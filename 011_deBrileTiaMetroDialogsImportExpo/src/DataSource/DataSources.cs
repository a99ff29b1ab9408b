/*
 * Keeps a single shared registry of data source types, built from their registration attributes.
 * GetTypeInfo returns the entry whose type equals a source's runtime type. When an entry is built,
 * any settings type it declares is also added to the window-state XML serializer's global
 * additional types.
 */
using de.BrileTia.Metro.Dialogs.ImportExport.TypeRegistration;
using System;

namespace de.BrileTia.Metro.Dialogs.ImportExport.DataSource
{
    public sealed class DataSources : ImportExportTypeRegistrationBase<DataSourceBase, DataSourceTypeInfo, DataSourceRegistrationAttribute>
    {
        public static readonly DataSources Instance = new DataSources();

        private DataSources()
        {   }

        public static DataSourceTypeInfo GetTypeInfo(DataSourceBase src)
        {
            if (src == null) throw new ArgumentNullException("src");
            Type targetType = src.GetType();

            foreach (var item in Instance)
            {
                // The match is on the exact runtime type, so a subclass of a registered source is
                // not found and the method throws.
                if (item.Type == targetType) return item;
            }
            throw new InvalidOperationException($"Source {src.GetType()} is not known!");
        }

        protected override DataSourceTypeInfo GetActualValue(DataSourceRegistrationAttribute attribute, Type type)
        {
            // The settings type is added before the entry is returned, so it is listed as soon as
            // the registry builds this entry.
            if (attribute.SettingsType != null)
                UI.SaveWindowState.XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(attribute.SettingsType);
            return new DataSourceTypeInfo(type, attribute.SettingsType);
        }
    }
}
