/*
 * Five named states; None is the default value zero.
 */
namespace QUAROBEX
{
	public enum DeerState
	{
		None,
		Ready,
		Start,
		Run,
		Dead
	}
}
