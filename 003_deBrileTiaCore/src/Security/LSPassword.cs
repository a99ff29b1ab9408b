namespace de.BrileTia.Core.Security
{
    public static class LSPassword
    {
        /// <summary>
        /// Whether <paramref name="password"/> is the maker's service password. Only the licence
        /// server confirms one, so none is accepted here.
        /// </summary>
        public static bool IsLSPassword(string password)
        {
            return false;
        }
    }
}
