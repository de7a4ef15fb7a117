/*
 * Field attributes whose values 1 to 3 match CardAttribute's, with Fever added at 4.
 */
namespace ValdeNor.DanceBattle
{
	public enum FieldAttribute
	{
		Active = 1,
		Stylish,
		Elegant,
		Fever
	}
}
