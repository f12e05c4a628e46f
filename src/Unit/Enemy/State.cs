/*
 * Lists the four states an enemy can be in, from Idle to Death.
 */
namespace Unit.Enemy
{
    public enum State
    {
        Idle,
        Chase,
        Engage,
        Death,
    }
}
