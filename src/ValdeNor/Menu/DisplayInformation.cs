/*
 * Display sections, with a trailing Num that equals the member count before it, which is four.
 */
namespace ValdeNor.Menu
{
	public enum DisplayInformation
	{
		Parameter,
		Limit,
		SkillTree,
		CenterSkill,
		Num
	}
}
