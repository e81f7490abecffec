/*
 * Names the kinds of advertisement; interstitial is the only one.
 */
namespace QUAROBEX
{
	public enum AdType
	{
		INTERSTITIAL
	}
}
