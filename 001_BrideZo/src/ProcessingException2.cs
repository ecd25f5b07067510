/*
 * Defines an exception whose three constructors pass the message and inner exception straight to
 * Exception.
 */
using System;
internal class ProcessingException2 : Exception
{
    public ProcessingException2() : base() { }
    public ProcessingException2(string message) : base(message) { }
    public ProcessingException2(string message, Exception ex) : base(message, ex) { }
}
