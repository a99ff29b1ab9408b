namespace de.BrileTia.Core
{
    /// <summary>
    /// Defines a property named Description
    /// </summary>
    public interface IDescription
    {
        /// <summary>
        /// Human-readable text describing the implementing object.
        /// </summary>
        string Description
        {
            get;
        }
    }
}
