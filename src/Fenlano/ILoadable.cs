/*
 * Declares one parameterless OnLoaded event for objects that can be loaded.
 */
using System;

namespace Fenlano
{
    public interface ILoadable
    {
        event Action OnLoaded;
    }
}
