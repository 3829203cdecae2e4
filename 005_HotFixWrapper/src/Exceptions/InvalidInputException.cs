/*
 * Empty exception types that the INI reader raises for malformed lines, a missing section and a
 * missing entry.
 */
using System;

namespace HotFixWrapper.Exceptions
{
    class InvalidInputException:Exception
    {
        public InvalidInputException()
        {
            
        }

    }

    class ValueDoesntExistException:Exception
    {
        public ValueDoesntExistException()
        {
        }
    }

    class KeyDoesntExistException:Exception
    {
        public KeyDoesntExistException()
        {
        }
    }
}
