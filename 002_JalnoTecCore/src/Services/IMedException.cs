/*
 * A contract for exceptions whose implementers print their own stack trace.
 */
using System;
namespace JalnoTec.Core.Services
{
    public interface IMedException
    {
        void PrintStackTrace();
    }
}
