namespace de.BrileTia.Core.Mapper
{
    /// <summary>
    /// The source of column values that an <see cref="IMappable"/> maps itself from.
    /// </summary>
    public abstract class ColumnValueSource
    {
    }
}
