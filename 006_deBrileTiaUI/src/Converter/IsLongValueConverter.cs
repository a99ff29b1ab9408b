/*
 * Closes IsValueConverter over long, so a boxed int never matches Value.
 */
using System;

namespace de.BrileTia.UI.Converter
{
    public class IsLongValueConverter : IsValueConverter<long>
    {
    }
}
