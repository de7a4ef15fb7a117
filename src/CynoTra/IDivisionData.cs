/*
 * Exposes a named span's time and duration, plus TimelineItemDivisionData entries read by index,
 * with Count giving how many there are.
 */
namespace CynoTra
{
	public interface IDivisionData
	{
		string name
		{
			get;
		}

		float time
		{
			get;
		}

		float duration
		{
			get;
		}

		TimelineItemDivisionData this[int index]
		{
			get;
		}

		int Count
		{
			get;
		}
	}
}
