namespace de.BrileTia.Data.SQL.Builder
{
    /// <summary>
    /// Maps bitwise operators to their SQL symbols. Not is the only one of the four with a single
    /// operand; the others take two operands.
    /// </summary>
    public enum BitOperator
    {
        /// <summary>
        /// Represents the "|" operator
        /// </summary>
        [StringRepresentation("|")]
        Or,
        /// <summary>
        /// Represents the "&" operator
        /// </summary>
        [StringRepresentation("&")]
        And,
        /// <summary>
        /// Represents the "^" operator
        /// </summary>
        [StringRepresentation("^")]
        Xor,
        /// <summary>
        /// Represents the "~" operator
        /// </summary>
        [StringRepresentation("~")]
        Not
    }
}
