/*
 * Kinds of skill tree reward, numbered 1 through 10 in declared order.
 */
namespace ValdeNor.Item
{
	public enum SkillTreeItemType
	{
		Active = 1,
		Stylish,
		Elegant,
		IllustChanged,
		Voice,
		KillerTrick,
		CharaStory,
		Coustume,
		Title,
		Icon
	}
}
