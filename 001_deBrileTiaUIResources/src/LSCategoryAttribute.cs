/*
 * Category attributes whose displayed name is the fixed "BrileTia" prefix, an optional suffix
 * word, " - " and the given category text. CategoryAttribute's Category getter passes the category
 * through the sealed GetLocalizedString override, so each subclass only chooses its suffix and
 * text.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace de.BrileTia.UI.Resources
{
	public class LSCategoryAttribute : CategoryAttribute
	{
		public const string Prefix = "BrileTia";
		public LSCategoryAttribute(string prefixSuffix, string category)
			: base(category)
		{
			// Read only by GetLocalizedString; a null or empty suffix gives just "BrileTia -
			// category".
			PrefixSuffix = prefixSuffix;
		}

		/// <summary>
		/// A null suffix yields "BrileTia - category".
		/// </summary>
		public LSCategoryAttribute(string category) : this(null, category)
		{ }

		protected string PrefixSuffix { get; }

		/// <summary>
		/// Builds "BrileTia Design - Helfer": capacity 8 + (1 + 6) + 3 + 6 = 24, so the builder
		/// never grows.
		/// </summary>
		protected sealed override string GetLocalizedString(string value)
		{
			int capacity = Prefix.Length;
			if (PrefixSuffix != null) {
				capacity += (1 + PrefixSuffix.Length);
			}
			capacity += 3; //' - '
			// A null value throws here, before any building starts.
			capacity += value.Length;
			StringBuilder sb = new StringBuilder(Prefix, capacity);
			if (!String.IsNullOrEmpty(PrefixSuffix))
			{
				sb.Append(' ');
				sb.Append(PrefixSuffix);
			}
			sb.Append(" - ");
			sb.Append(value);
			return sb.ToString();
		}
	}

	public sealed class LSCategoryDesignHelperAttribute : LSCategoryAttribute
	{
		public LSCategoryDesignHelperAttribute() : base("Design", "Helfer") { }
	}

	public sealed class LSCategoryUIAttribute : LSCategoryAttribute
	{
		/// <summary>
		/// For example, "Layout" is shown as "BrileTia UI - Layout".
		/// </summary>
		public LSCategoryUIAttribute(string category) : base("UI", category) { }
	}
}
