/*
 * Internal exception for library call failures; FastecRxBuffer throws it when initialising its
 * read-stream header fails.
 */
using System;

namespace FastecImaging
{
    class FastecException : Exception
    {
        public FastecException()
        {
        }

        public FastecException(string message)
            : base(message)
        {
        }

        public FastecException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }
}
