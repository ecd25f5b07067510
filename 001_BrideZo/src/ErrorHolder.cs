/*
 * A mutable box for one Exception; GetException returns null until SetException stores one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;

internal sealed class ErrorHolder {
    private Exception myException;
    public ErrorHolder() {
    }
    public Exception GetException() {
        return myException;
    }
    public void SetException(Exception cException) {
        myException = cException;
    }
}
