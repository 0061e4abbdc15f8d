/*
 * Wraps the community toolkit's XCT.Init call so App's constructor can run it.
 */
using Xamarin.CommunityToolkit;

namespace Xamarin.CommunityToolkit.Initializer
{
	internal sealed class XCTInitCaller
	{
		public void CallInit()
		{
			XCT.Init();
		}
	}
}
