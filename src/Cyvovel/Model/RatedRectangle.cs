using System.Collections.Generic;
using System.Drawing;

namespace Cyvovel.Model
{
    // This class represents the a candidate Rectangle for an indicator. 
    // As mentioned before, we already know the direction in which we want to draw our indicator - 
    // we go clockwise, "standing" in the action point and drawing in certain position: middle, top right, top left... etc.
    // Now, in our candidate Rectange we embbed the following properties: Position, Existing Indicators, TakenAreas, Rank, 
    // SurroundingRect and RectangleEndLinePoint.
    // Each Rectangle has rank between 0 (0 is the top rank) and int.MaxValue. This rank is determent by 
    // the candidate rectangle's intersection with other areas and other indicators.
    public class RatedRectangle
    {
        private System.Drawing.Graphics Graphics;

        // Indicators and Taken Areas
        public IList<Rectangle> ExistingIndicators { get; set; }

        public IList<Rectangle> TakenAreas { get; set; }

        // The direction in which we want to draw our candidate indicator
        public ClockwisePosition Position { get; set; }

        // the candidate indicator its self
        public Rectangle Rectangle { get; set; }

        // rank value
        public int Rank { get; set; }

        // The surrounding rect
        public Rectangle SurroundingRect { get; set; }

        // Our idice line end point
        public Point RectangleEndLinePoint { get; set; }

        // Distance between indicator centers that counts as too close
        private int distThreshold = 5;

        // the incoming action location
        public Point Action { get; set; }

        /// <summary>
        /// The end-line point is worked out from candidateRect and position here and is not
        /// recomputed if Rectangle or Position change later.
        /// </summary>
        public RatedRectangle(Graphics graphics, Point action, ClockwisePosition position, Rectangle candidateRect, Rectangle surroundingCandidateRect)
        {
            Action = action;
            Position = position;
            Rectangle = candidateRect;
            // Relies on Rectangle and Position already being set on the lines above.
            RectangleEndLinePoint = GetRectangleEndLinePoint();
            Rank = 0;
            ExistingIndicators = new List<Rectangle>();
            TakenAreas = new List<Rectangle>();
            SurroundingRect = surroundingCandidateRect;
            Graphics = graphics;
        }

        // calculates the rank of this rectangle
        //
        // The candidate rectangle can intersect with:
        //      - Indicators:
        //           if the candidate rect intersects with indicator or if its too close -
        //           we give it max rank
        //      - Taken areas:
        //           this kind of intersect or a collision between the area and our suggested
        //           screenshot indicator is unresolvable and we give it max rank. 
        public void calcRank()
        {
            // Reset so that calling calcRank again after adding areas or indicators starts over.
            Rank = 0;
            // check for collision with taken areas
            foreach (Rectangle taken in this.TakenAreas)
            {
                if (Rectangle.IntersectsWith(taken))
                {
                    Rank = int.MaxValue;
                    // The indicator loop still runs after this and can only keep the rank at
                    // int.MaxValue.
                    break;
                }
            }

            // check for collisions with indicators
            foreach (Rectangle eIndicator in this.ExistingIndicators)
            {
                // The area spanned from the action point to the candidate must not hold another indicator
                var actionpt = new Rectangle(Action.X, Action.Y, 1, 1);
                var merged = MergeRects(actionpt, Rectangle);

                if ((Rectangle.IntersectsWith(eIndicator)) || (eIndicator.IntersectsWith(merged)))
                {
                    Rank = int.MaxValue;
                    return;
                }

                Point thisMid = new Point(Rectangle.X + (Rectangle.Width / 2), Rectangle.Y + (Rectangle.Height / 2));
                Point otherMid = new Point(eIndicator.X + (eIndicator.Width / 2), eIndicator.Y + (eIndicator.Height / 2));
                int distX = System.Math.Abs(thisMid.X - otherMid.X);
                int distY = System.Math.Abs(thisMid.Y - otherMid.Y);
                // Distance between the centers, rounded down; for example 3 and 4 give 5, which is
                // within the threshold of 5.
                int dist = (int)System.Math.Sqrt(System.Math.Pow(distX, 2) + System.Math.Pow(distY, 2));
                if (dist <= this.distThreshold)
                {
                    if (Rectangle.IntersectsWith(eIndicator))
                    {
                        Rank = int.MaxValue;
                        return;
                    }
                }
            }
        }

        // Adds an indicator to this candidate rectangle ExistingIndicators list
        public void AddIndicator(Rectangle indicator)
        {
            ExistingIndicators.Add(indicator);
        }

        // Adds a taken area to this candidate rectangle TakenAreas list
        public void AddTakenArea(Rectangle takenArea)
        {
            TakenAreas.Add(takenArea);
        }

        /// <summary>
        /// Smallest rectangle holding both; for example (10,10,1,1) and (20,5,4,4) give
        /// (10,5,14,6).
        /// </summary>
        private static Rectangle MergeRects(Rectangle rect1, Rectangle rect2)
        {
            int x1 = System.Math.Min(rect1.X, rect2.X);
            int y1 = System.Math.Min(rect1.Y, rect2.Y);
            int right = System.Math.Max(rect1.X + rect1.Width, rect2.X + rect2.Width);
            int bottom = System.Math.Max(rect1.Y + rect1.Height, rect2.Y + rect2.Height);
            return new Rectangle(x1, y1, right - x1, bottom - y1);
        }

        /// <summary>
        /// The point on the candidate where its line to the action meets it, 5 pixels inside the
        /// edge that faces the action.
        /// </summary>
        private Point GetRectangleEndLinePoint()
        {
            const int offset = 5;
            // An empty candidate, or a position not listed below, gives (0,0).
            if (Rectangle.IsEmpty)
            {
                return new Point();
            }
            if (Position == ClockwisePosition.TopRight)
            {
                // The box lies up and to the right of the action, so the line meets its
                // bottom-left corner.
                return new Point(Rectangle.X + offset, Rectangle.Y + Rectangle.Height - offset);
            }
            if (Position == ClockwisePosition.CenterRight)
            {
                return new Point(Rectangle.X + offset, Rectangle.Y + (Rectangle.Height / 2));
            }
            if (Position == ClockwisePosition.BottomRight)
            {
                // The box lies below and to the right, so the line meets its top-left corner.
                return new Point(Rectangle.X + offset, Rectangle.Y + offset);
            }
            if (Position == ClockwisePosition.BottomMiddle)
            {
                return new Point(Rectangle.X + (Rectangle.Width / 2), Rectangle.Y + offset);

            }
            if (Position == ClockwisePosition.BottomLeft)
            {
                // The box lies below and to the left, so the line meets its top-right corner.
                return new Point(Rectangle.X + Rectangle.Width - offset, Rectangle.Y + offset);

            }
            if (Position == ClockwisePosition.CenterLeft)
            {
                return new Point(Rectangle.X + Rectangle.Width - offset, Rectangle.Y + (Rectangle.Height / 2));
            }
            if (Position == ClockwisePosition.TopLeft)
            {
                return new Point(Rectangle.X + Rectangle.Width - offset, Rectangle.Y + Rectangle.Height - offset);
            }
            if (Position == ClockwisePosition.TopMiddle)
            {
                // The last position is a strait up line
                return new Point(Rectangle.X + (Rectangle.Width / 2), Rectangle.Y + Rectangle.Height - offset);
            }

            return new Point();
        }
    }
}
