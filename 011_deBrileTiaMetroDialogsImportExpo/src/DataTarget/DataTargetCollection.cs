/*
 * Declares a type whose only member is a parameterless constructor.
 */
namespace de.BrileTia.Metro.Dialogs.ImportExport.DataTarget
{
    public class DataTargetCollection
    {
        public DataTargetCollection()
        {
        }
    }
}
