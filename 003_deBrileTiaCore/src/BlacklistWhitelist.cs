/*
 * A two-valued choice between blacklist and whitelist mode, where the default value 0 is
 * Blacklist.
 */
namespace de.BrileTia.Core
{
    public enum BlacklistWhitelist
    {
        Blacklist = 0,
        Whitelist = 1
    }
}
