/*
 * Keeps Android startup state in static fields, a shown flag and a dialog click handler, beside a
 * static Initialize entry point that takes a Context.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using LanvoDex;
namespace GallaBex.Droid
{
	internal class StartupHelper
	{
		private static bool isShown;

		private static EventHandler<DialogClickEventArgs> dialogClickHandler;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize(Context context)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StartupHelper()
		{
		}

		/// <summary>
		/// Its signature fits EventHandler&lt;DialogClickEventArgs&gt;, so it can be stored in
		/// dialogClickHandler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnDialogClick(object c, DialogClickEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StartupHelper()
		{
		}
	}
}
