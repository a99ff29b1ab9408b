/*
 * A where-builder on one field, with a setting for how to handle empty item lists.
 */
using de.BrileTia.Core;

namespace de.BrileTia.Data.SQL.Builder
{
    public interface IInBuilder : IWhereBuilder, IHaveFieldReference, IIsNot
    {
        InBuilderNoItemsBehavior NoItemsBehaviour { get; set; }
    }
}
