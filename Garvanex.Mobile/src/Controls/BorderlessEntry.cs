/*
 * Derives from Entry and adds only an empty public constructor, with no other members.
 */
using Garvanex.Mobile.Infrastructure;
using Garvanex.Mobile.Infrastructure.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Garvanex.Mobile.Controls
{
	public class BorderlessEntry : Entry
	{
		public BorderlessEntry()
		{
		}
	}
}
