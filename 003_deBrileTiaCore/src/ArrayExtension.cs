namespace de.BrileTia
{
    public static class ArrayExtension
    {
        /// <summary>
        /// A new array of the items followed by <paramref name="values"/>; a null array counts as
        /// empty.
        /// </summary>
        public static object[] Add(this object[] items, params object[] values)
        {
            items = items ?? new object[0];
            var result = new object[items.Length + values.Length];
            items.CopyTo(result, 0);
            values.CopyTo(result, items.Length);
            return result;
        }
    }
}
