/*
 * Contract for types that fill a supplied Android View via FillView.
 */
using Android.Views;
namespace LanvoDex
{
	public interface IViewFillable
	{
		void FillView (View v);
	}
}
