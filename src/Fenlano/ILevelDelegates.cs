using UnityEngine;

namespace Fenlano
{
    /// <summary>
    /// Holds only a delegate type; the class itself has no state.
    /// </summary>
    public class ILevelDelegates
    {
        /// <summary>
        /// Delegate for creation of a SoundEmitter.
        /// </summary>
        /// <param name="emitter">A SoundEmitter instance that was just created.</param>
        public delegate void SoundEmitterCreated( SoundEmitter emitter );        
    }
}
