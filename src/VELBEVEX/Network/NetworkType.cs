/*
 * Server environments, from VM and development servers through QA and staging to Production.
 */
namespace VELBEVEX.Network
{
	public enum NetworkType
	{
		VM,
		Dev01,
		Dev02,
		Dev03,
		QualityAssurance01,
		Staging01,
		Staging02,
		Production
	}
}
