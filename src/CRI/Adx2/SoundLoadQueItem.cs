/*
 * An empty class with only a parameterless constructor and no data.
 */
namespace CRI.Adx2
{
	public class SoundLoadQueItem
	{
		public SoundLoadQueItem()
		{
		}
	}
}
