using MemoQ.Addins.Common.Framework;
using MemoQ.Addins.Common.DataStructures;
using System.Windows.Forms;

namespace SelvoVo
{
	/// <summary>
	/// Chooses how segments reach the MT provider. Plaintext is the first member, so it is the zero
	/// value an unset field of this type holds.
	/// </summary>
	public enum FormattingAndTagsUsageOption
	{
		/// <summary>
		/// The plugin checks source segments for formatting or inline tags. If any tags are present, the entire segment is sent to the MT provider in plaintext; otherwise, the plugin sends the segment to the provider without changes. memoQ shows plaintext MT hits without any inline tags. (This is the default.)
		/// </summary>
		Plaintext,

		/// <summary>
		/// This option is only available on servers 6.5.3 and higher.
		/// </summary>
		BothFormattingAndTags
	}
}
