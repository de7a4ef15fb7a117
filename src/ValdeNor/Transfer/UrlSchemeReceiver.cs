/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace ValdeNor.Transfer
{
	public class UrlSchemeReceiver : MonoBehaviour
	{
	}
}
