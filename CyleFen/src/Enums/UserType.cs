/*
 * Explicit values are Unknown 0, Student 1, Manager 3 and Teacher 4. No member has the value 2.
 */
namespace CyleFen.Enums
{
    public enum UserType
    {
        Unknown,

        Student,

        Manager = 3,

        Teacher = 4,
    }
}
