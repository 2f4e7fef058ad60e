/*
 * Type for any parameterless method that returns nothing.
 */
namespace MessageThread
{
    public delegate void MessageLoopThreadDelegate();
}
