/*
 * Holds one internal static method that does nothing and is never inlined.
 */
using MemoQ.Addins.Common.Framework;
using MemoQ.Addins.Common.ServerInterfaces;
using MemoQ.Addins.Common.Utils;
using System.Web;
using MemoQ.MTInterfaces;

namespace Placeholders
{
	internal class EmptyHelper
	{
		/// <summary>
		/// NoInlining keeps each Noop call a real method call instead of letting the JIT inline it
		/// away.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Noop()
		{
		}
	}
}
