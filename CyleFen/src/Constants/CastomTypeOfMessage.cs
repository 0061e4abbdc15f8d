namespace CyleFen.Constants
{
    /// <summary>
    /// Chat display codes: direction plus read flag ("0" unread, "1" read); ChatSelector compares
    /// against these exact strings.
    /// </summary>
    public class CastomTypeOfMessage
    {
        public const string InNotWiewMessage = "in0";

        public const string InWiewMessage = "in1";

        public const string OutNotWiewMessage = "out0";

        public const string OutWiewMessage = "out1";
    }
}
