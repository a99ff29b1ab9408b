namespace de.BrileTia.Data.SQL.Builder {
    /// <summary>
    /// Maps arithmetic operators to their SQL symbols, used between two operands.
    /// </summary>
    public enum MathSymbol {
        /// <summary>
        /// Represents the "+" operator
        /// </summary>
        [StringRepresentation("+")]
        Plus,
        /// <summary>
        /// Represents the "-" operator
        /// </summary>
        [StringRepresentation("-")]
        Minus,
        /// <summary>
        /// Represents the "*" operator
        /// </summary>
        [StringRepresentation("*")]
        Times,
        /// <summary>
        /// Represents the "/" operator
        /// </summary>
        [StringRepresentation("/")]
        Divide
    }
}
