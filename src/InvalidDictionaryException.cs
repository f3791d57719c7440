/*
 * Thrown without a message when a CATDictionary file fails validation.
 */
using System;

namespace CATScanner
{
    public class InvalidDictionaryException : Exception
    {

        public InvalidDictionaryException() { }
    }
}
