/*
 * Empty abstract MonoBehaviour base for note display components.
 */
using UnityEngine;

namespace ValdeNor.DanceBattle.Note
{
    public abstract class BaseNoteDisplay : MonoBehaviour
    {
    }
}
