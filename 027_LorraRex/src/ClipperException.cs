/*
 * Exception type that carries only a description message, passed unchanged to the base Exception.
 */
using System;
 
namespace LorraRex
{
    class ClipperException : Exception
    {
        public ClipperException(string description) : base(description) { }
    }
}
