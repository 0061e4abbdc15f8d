/*
 * Holds four fixed string codes, each pairing in or out with 0 or 1.
 */
namespace CyleFen.Constants
{
    public class CustomTypeOfMessage
    {
        public const string InNotViewMessage = "in0";

        public const string InViewMessage = "in1";

        public const string OutNotViewMessage = "out0";

        public const string OutViewMessage = "out1";
    }
}
