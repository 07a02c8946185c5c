/*
 * An Exception built from a message that also implements IMedException, adding a console dump of
 * its stack trace.
 */
using System;
namespace JalnoTec.Core.Services
{
    public class MedException : Exception,IMedException
    {
        public MedException(string message) : base(message)
        {
        }

        public void PrintStackTrace()
        {
            Console.WriteLine("Exception error: " + StackTrace);
        }
    }
}
