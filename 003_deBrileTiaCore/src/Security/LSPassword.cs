namespace de.BrileTia.Core.Security
{
    public static class LSPassword
    {
        /// <summary>
        /// Whether <paramref name="password"/> is the maker's service password. Only the licence
        /// server can confirm one and no password is built in, so none is accepted here.
        /// </summary>
        public static bool IsLSPassword(string password)
        {
            return false;
        }
    }
}
