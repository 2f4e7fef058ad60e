/*
 * Holds an untyped element object and reports its location as a Point.
 */
using System.Drawing;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IElementWrapper
    {
        Point GetLocation();
        object Element { get; set;}
    }
}
