/*
 * Closes IsValueConverter over int, so a boxed long never matches Value.
 */
using System;

namespace de.BrileTia.UI.Converter
{
    public class IsIntValueConverter : IsValueConverter<int>
    {
    }
}
