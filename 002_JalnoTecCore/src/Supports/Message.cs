/*
 * A data contract whose members serialize under the one-letter names "a", "d" and "c". Data is an
 * untyped object, so any payload can ride along with the action and callback names.
 */
using System;
using System.Runtime.Serialization;

namespace JalnoTec.Core.Supports
{
    [DataContract]
    public class Message
    {
        [DataMember(Name = "a")]
        public string Action { get; set; }

        [DataMember(Name = "d")]
        public Object Data { get; set; }

        [DataMember(Name = "c")]
        public string Callback { get; set; }
    }
}
