/*
 * Serializable exception type with a parameterless constructor and a message constructor.
 */
using System;
namespace Telvonex.GardeDex.Vapix
{
    [Serializable]
    public class FindLockException : Exception
    {
        public FindLockException() : base()
        { }

        public FindLockException(string message) : base(message)
        { }
    }
}
