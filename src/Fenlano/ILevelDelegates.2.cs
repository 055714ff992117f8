/*
 * Declares the delegate that reports a new sound emitter with its position and kind.
 */
using UnityEngine;

namespace Fenlano
{
    public interface ILevelDelegates
    {
        delegate void SoundEmitterCreated(AudioSource emitter, Vector3 position, SoundEmitterType type);
    }
}
