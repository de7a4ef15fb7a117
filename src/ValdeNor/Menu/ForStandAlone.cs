/*
 * Declares an empty class in the menu namespace, with no members.
 */
namespace ValdeNor.Menu
{
	public class ForStandAlone
	{
	}
}
