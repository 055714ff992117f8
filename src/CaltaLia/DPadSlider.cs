/*
 * Declares one query that returns the slider's value as a Vector2.
 */
using UnityEngine;

namespace CaltaLia
{
    public interface DPadSlider
    {
        Vector2 GetValue();
    }
}
