/*
 * String constants for message type values, one for inbox and one for outbox.
 */
namespace CyleFen.Constants
{
    public class TypeOfMessage
    {
        public const string InputMessage = "inbox";

        public const string OutPutMessage = "outbox";
    }
}
