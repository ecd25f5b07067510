/*
 * Carries a single exception in a settable property, errorInfo.
 */
using System;

namespace BrideZo
{
    class ErrorModel
    {
        public Exception errorInfo { get; set; }
    }
}
