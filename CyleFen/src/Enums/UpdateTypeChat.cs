/*
 * Three chat update modes with values 0, 1 and 2 in declared order.
 */
namespace CyleFen.Enums
{
    public enum UpdateTypeChat
    {
        Default,

        Update,

        SendMessge,
    }
}
