/*
 * Maps objects to and from table columns: Map fills the object from a ColumnValueSource, and
 * GetValues and GetPrimaryValues return dictionaries of values; each has an overload that takes
 * MapConversionFlags.
 */
using System.Collections.Generic;

namespace de.BrileTia.Core.Mapper
{
	public interface IMappable
	{
        string GetTableName();

        void Map(ColumnValueSource source);
        void Map(ColumnValueSource source, MapConversionFlags flags);

        Dictionary<string, object> GetValues(bool includePrimaryKeys = false);
        Dictionary<string, object> GetValues(MapConversionFlags flags, bool includePrimaryKeys = false);

        Dictionary<string, object> GetPrimaryValues();
        Dictionary<string, object> GetPrimaryValues(MapConversionFlags flags);
    }
}
