using de.BrileTia.Core.Mapper;
using de.BrileTia.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    /// <summary>
    /// Import/Export Dialog which takes an <see cref="IMappable"/> object as target data type.
    /// </summary>
    /// <typeparam name="T">Type of Mappable object.</typeparam>
    public abstract class CSVImportDialogIMappable<T> : CSVImportDialog
        where T : MappableObject, new()
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CSVImportDialogIMappable()
        {
            // The suffix comes from the localized description of the mappable type, so every
            // subclass shows which record type it imports.
            String desc;
            desc = typeof(T).GetLSDescription();
            this.Title = Title + " - " + desc;
        }

        private ReadonlyTargetFieldCollection _TargetFields;

        /// <summary>
        /// Takes the <see cref="IMappable"/> objects fields to use it as a list of target fields.
        /// </summary>
        protected sealed override TargetFieldCollection TargetFields
        {
            get
            {
                // Built once per dialog instance and cached; later reads return the same read-only
                // collection, so changes to the map after first access are not picked up.
                if (_TargetFields == null)
                {
                    var map = MappableObject.GetMap(typeof(T));

                    TargetField[] tfs = new TargetField[map.Fields.Count];
                    for (int i = 0; i < tfs.Length; i++)
                    {
                        var name = map.Fields[i].Name;
                        // Falls back to the field name when the property has no
                        // LSDescriptionAttribute, so the display text is never null.
                        var desc = ((LSDescriptionAttribute)Attribute.GetCustomAttribute(map.Fields[i].Property, typeof(LSDescriptionAttribute)))?.Description ?? name;
                        Type type = map.Fields[i].Property.PropertyType;
                        // Target fields keep the map's order, so index i here matches index i in
                        // map.Fields.
                        tfs[i] = new TargetField(desc, name, type);
                    }

                    _TargetFields = new ReadonlyTargetFieldCollection(tfs);
                }
                return _TargetFields;
            }
        }

        /// <summary>
        /// Imports an mapped row. Converts it to an <see cref="IMappable"/> object and passes it to <see cref="ImportMappableRow(T, TargetFieldCollection)"/>
        /// </summary>
        /// <param name="values">Values from the mapped row.</param>
        /// <param name="targetFields">The target fields collection.</param>
        protected sealed override void ImportRow(Dictionary<String, object> values, TargetFieldCollection targetFields)
        {
            // A fresh object per row; values from earlier rows never carry over.
            T obj = new T();
            try
            {
                obj.Map(values);
            }
            catch (Exception ex)
            {
                // If the handler returns true the partly mapped object is still passed on below,
                // so ImportMappableRow must cope with fields left at their defaults.
                if (!OnMapFailed(ex, values, targetFields))
                    throw;
            }
            ImportMappableRow(obj, targetFields);
        }

        /// <summary>
        /// Imports the mapped row.
        /// </summary>
        /// <param name="obj">The <see cref="IMappable"/> object.</param>
        /// <param name="targetFields">The target fields collection.</param>
        protected abstract void ImportMappableRow(T obj, TargetFieldCollection targetFields);

        /// <summary>
        /// Is executed when an mappable error occured.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="values">The values.</param>
        /// <param name="targetFields">The target fields.</param>
        /// <returns>True if handled.</returns>
        protected virtual bool OnMapFailed(Exception ex, Dictionary<string, object> values, TargetFieldCollection targetFields)
        {
            // By default nothing is handled, so any mapping exception aborts the row import.
            return false;
        }
    }
}
