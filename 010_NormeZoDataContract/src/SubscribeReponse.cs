/*
 * A response that adds a session identifier Guid to the base fields.
 */
using System;

namespace NormeZo.DataContract
{
    public class SubscribeReponse : Response
    {
        public SubscribeReponse() { }
        public Guid SessionID { get; set; }
    }
}
