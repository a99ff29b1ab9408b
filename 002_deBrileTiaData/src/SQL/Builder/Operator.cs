using System;
using System.ComponentModel;

namespace de.BrileTia.Data.SQL.Builder
{
    /// <summary>
    /// Maps each comparison to its SQL text through StringRepresentation. The obsolete members at
    /// the end are aliases: each is assigned the value of a current member, so both names share one
    /// underlying number. Casting, switching or comparing treats them as identical, and a switch
    /// cannot list both without a duplicate case error. Because the numbers are shared, turning a
    /// value back into a name may give either spelling, so code should not depend on which name
    /// appears. The aliases repeat the same StringRepresentation text as their targets, so the SQL
    /// matches whichever member a lookup finds. New operators should go before the alias block.
    /// Appending a member after the last alias would take the next value after LessThanOrEqual,
    /// which is EqualsNullSafe's value. It would silently become another alias.
    /// </summary>
    public enum Operator
    {
        /// <summary>
        /// Represents the "equal" opertator "="
        /// </summary>
        [StringRepresentation("=")]
        Equal,
        /// <summary>
        /// Represents the "not equal" operator "!="
        /// </summary>
        [StringRepresentation("!=")]
        NotEqual,
        /// <summary>
        /// Represents the "greater than" operator ">"
        /// </summary>
        [StringRepresentation(">")]
        GreaterThan,
        /// <summary>
        /// Represents the "less than" operator "<"
        /// </summary>
        [StringRepresentation("<")]
        LessThan,
        /// <summary>
        /// Represents the "greater than or equal to" operator ">="
        /// </summary>
        [StringRepresentation(">=")]
        GreaterThanOrEqual,
        /// <summary>
        /// Represents the "less than or equal to" operator "<="
        /// </summary>
        [StringRepresentation("<=")]
        LessThanOrEqual,
        /// <summary>
        /// Performs a null-safe equal comparison.
        /// </summary>
        /// <remarks>
        /// Performs equality comparison similar to the = operator, but returns 1 rather than NULL if both operands are NULL, and 0 rather than NULL if one operand is NULL.
        /// <para/>
        /// From <see href="https://dev.mysql.com/doc/refman/8.0/en/comparison-operators.html#operator_equal-to"/>
        /// </remarks>
        [StringRepresentation("<=>")]
        EqualsNullSafe,


        /// <summary>
        /// use <see cref="Equal"/> instead
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("de.BrileTia.Data.SQL.Builder." + nameof(Operator) + "." + nameof(Equal) + " Verwenden!")]
        [StringRepresentation("=")]
        Equals = Equal,
        /// <summary>
        /// use <see cref="NotEqual"/> instead
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("de.BrileTia.Data.SQL.Builder." + nameof(Operator) + "."+ nameof(NotEqual) + " Verwenden!")]
        [StringRepresentation("!=")]
        EqualsNot = NotEqual,
        /// <summary>
        /// use <see cref="GreaterThan"/> instead
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("de.BrileTia.Data.SQL.Builder." + nameof(Operator) + "." + nameof(GreaterThan) + " Verwenden!")]
        [StringRepresentation(">")]
        BiggerThan = GreaterThan,
        /// <summary>
        /// use <see cref="LessThan"/> instead
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("de.BrileTia.Data.SQL.Builder." + nameof(Operator) + "." + nameof(LessThan) + " Verwenden!")]
        [StringRepresentation("<")]
        SmallerThan = LessThan,
        /// <summary>
        /// use <see cref="GreaterThanOrEqual"/> instead
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("de.BrileTia.Data.SQL.Builder." + nameof(Operator) + "." + nameof(GreaterThanOrEqual) + " Verwenden!")]
        [StringRepresentation(">=")]
        BiggerEqualsThan = GreaterThanOrEqual,
        /// <summary>
        /// use <see cref="LessThanOrEqual"/> instead
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("de.BrileTia.Data.SQL.Builder." + nameof(Operator) + "." + nameof(LessThanOrEqual) + " Verwenden!")]
        [StringRepresentation("<=")]
        SmallerEqualsThan = LessThanOrEqual,
    }
}
