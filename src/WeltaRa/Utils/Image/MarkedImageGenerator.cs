/*
 * Draws numbered markers for a list of recorded user actions onto a faded copy of a screenshot and
 * returns the new bitmap. BuildMarkedImage makes two passes. The first records each action's
 * screen spot in takenAreas. The second draws the markers, so each marker can avoid the spots of
 * all actions, including those drawn after it. For each action, up to eight candidate squares on a
 * ring around the action point are rated against takenAreas and against indicatorsInUse, which
 * grows as markers are placed, and the candidate with the lowest Rank is used. The action type
 * decides the shapes drawn: key boxes, click ellipses or drag-and-drop arrows. Both lists live as
 * long as the instance; each call resets only lastPositionedIndicator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using NLog;
using Cyvovel.Model;

namespace WeltaRa.Utils.Image
{
	public class MarkedImageGenerator
	{
		/// <summary>
		/// One logger is shared by all instances; it is used only for debug messages when a drag or
		/// drop action has no counterpart location.
		/// </summary>
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Marker squares already chosen by DrawIndicator. Each new marker is rated against them so
		/// it avoids overlapping earlier ones. The list is never cleared, so it spans every
		/// BuildMarkedImage call made on this instance.
		/// </summary>
		private IList<Rectangle> indicatorsInUse;
		/// <summary>
		/// Action spots recorded in the first pass of BuildMarkedImage. Candidates whose
		/// surrounding area touches them are rated against them. Like indicatorsInUse, the list is
		/// never cleared.
		/// </summary>
		private IList<Rectangle> takenAreas;

		/// <summary>
		/// Square of the most recently drawn marker. An action without a usable location is placed
		/// 100 px right of and below it, so the order of actions matters.
		/// </summary>
		private Rectangle lastPositionedIndicator;

		public MarkedImageConfiguration MarkedImageConfiguration { get; set; }


		/// <summary>
		/// Margins in pixels from the image edges, used by SetDirectionsCoefficients to decide
		/// which corner region an action point lies in.
		/// </summary>
		private int MIN_X = 100;
		private int MIN_Y = 100;

		/// <summary>
		/// Only sets up empty state. The configuration must be set before drawing, because almost
		/// every sizing method reads DrawingRectangleSize from it.
		/// </summary>
		public MarkedImageGenerator(MarkedImageConfiguration markedImageConfiguration)
		{
			this.indicatorsInUse = new List<Rectangle>();
			this.takenAreas = new List<Rectangle>();
			this.lastPositionedIndicator = new Rectangle();
			this.MarkedImageConfiguration = markedImageConfiguration;
		}

		/// <summary>
		/// Builds the candidates clockwise, starting at TopRight. GetMaxRatedRectangle keeps the
		/// first of equally ranked candidates, so this order breaks ties. Positions that would push
		/// the marker outside the image add nothing, so the list can be empty.
		/// </summary>
		private List<RatedRectangle> CalcPerimeterRectangels(Graphics graphics, Point point, Bitmap baseImage)
		{
			List<RatedRectangle> perimeter = new List<RatedRectangle>();
			var rect = new Rectangle(0, 0, baseImage.Width, baseImage.Height);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.TopRight, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.CenterRight, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.BottomRight, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.BottomMiddle, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.BottomLeft, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.CenterLeft, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.TopLeft, rect, ref perimeter);
			BuildValidPerimeterRectangle(graphics, point, ClockwisePosition.TopMiddle, rect, ref perimeter);
			return perimeter;
		}

		/// <summary>
		/// Places the centre of a candidate square 125 px from the action point in one of eight
		/// directions. Diagonal directions use 125/√2, truncated to 88 px per axis, so diagonals
		/// keep the same distance. The result is then shifted by half the square size to give the
		/// upper-left corner. Example: action (400,300), TopRight, size 40 gives centre (488,212)
		/// and corner (468,192).
		/// </summary>
		private Point GetPerimeterRectangleUpperLeftPoint(Point actionPoint, ClockwisePosition pos)
		{
			var point = new Point(actionPoint.X, actionPoint.Y);
			var rectWidth = this.MarkedImageConfiguration.DrawingRectangleSize;
			var rectHeight = this.MarkedImageConfiguration.DrawingRectangleSize;
			var rectHalfWidth = rectWidth / 2;
			var rectHalfHight = rectHeight / 2;
			var actionRadius = 125;
			var actionRadiusInRectDiagonal = (int)(actionRadius / Math.Sqrt(2));


			switch (pos)
			{
				case ClockwisePosition.TopMiddle:
					{
						point.Y -= actionRadius;
						break;
					}
				case ClockwisePosition.TopRight:
					{
						point.X += actionRadiusInRectDiagonal;
						point.Y -= actionRadiusInRectDiagonal;
						break;
					}
				case ClockwisePosition.CenterRight:
					{
						point.X += actionRadius;
						break;
					}
				case ClockwisePosition.BottomRight:
					{
						point.X += actionRadiusInRectDiagonal;
						point.Y += actionRadiusInRectDiagonal;
						break;
					}
				case ClockwisePosition.BottomMiddle:
					{
						point.Y += actionRadius;
						break;
					}
				case ClockwisePosition.BottomLeft:
					{
						point.X -= actionRadiusInRectDiagonal;
						point.Y += actionRadiusInRectDiagonal;
						break;
					}
				case ClockwisePosition.CenterLeft:
					{
						point.X -= actionRadius;
						break;
					}
				case ClockwisePosition.TopLeft:
					{
						point.X -= actionRadiusInRectDiagonal;
						point.Y -= actionRadiusInRectDiagonal;
						break;
					}
			}
			point.X -= rectHalfWidth;
			point.Y -= rectHalfHight;
			return point;
		}

		/// <summary>
		/// Accepts the square only if it lies wholly inside the image. Only the bounding
		/// rectangle's width and height are used, so its origin is taken to be (0,0). A rejected
		/// square comes back as an all-zero rectangle, which callers test with IsEmpty.
		/// </summary>
		private Rectangle GetValidRectangle(Point upperLeft, Rectangle boundingRect)
		{
			var rectWidth = this.MarkedImageConfiguration.DrawingRectangleSize;
			var rectHeight = this.MarkedImageConfiguration.DrawingRectangleSize;
			if ((upperLeft.X < 0) ||
				(upperLeft.Y < 0) ||
				(upperLeft.X + rectWidth > boundingRect.Width) ||
				(upperLeft.Y + rectHeight > boundingRect.Height))
			{
				return new Rectangle();
			}
			return new Rectangle(upperLeft.X, upperLeft.Y, rectWidth, rectHeight);
		}

		/// <summary>
		/// Clips the area to the image, and returns an empty rectangle when it lies wholly outside.
		/// </summary>
		private Rectangle GetSurroundingValidRectangle(Point upperLeft, int width, int height, Rectangle boundingRect)
		{
			// Example: upper-left (-20,50), width 160, on an 800 px wide image clips to X 0 and
			// width 140.
			if ((upperLeft.X + width <= 0) ||
				(upperLeft.Y + height <= 0) ||
				(upperLeft.X >= boundingRect.Width) ||
				(upperLeft.Y >= boundingRect.Height))
			{
				return new Rectangle();
			}
			if (upperLeft.X < 0) { width += upperLeft.X; upperLeft.X = 0; }
			if (upperLeft.Y < 0) { height += upperLeft.Y; upperLeft.Y = 0; }
			if (upperLeft.X + width > boundingRect.Width) width = boundingRect.Width - upperLeft.X;
			if (upperLeft.Y + height > boundingRect.Height) height = boundingRect.Height - upperLeft.Y;
			return new Rectangle(upperLeft.X, upperLeft.Y, width, height);
		}

		/// <summary>
		/// Adds one rated candidate, or nothing if the marker would leave the image. The
		/// surrounding area is four times the marker size and centred on it. With a size of 40 it
		/// is 160 px wide and starts 60 px (= (160-40)/2) left of and above the marker. Near edges
		/// the surrounding rect is clipped to the image while the marker itself is kept.
		/// </summary>
		private void BuildValidPerimeterRectangle(Graphics graphics, Point actionPoint, ClockwisePosition pos, Rectangle baseImgRectangle, ref List<RatedRectangle> perimeter)
		{
			// The surrounding area is the region scanned for conflicts during rating. The marker
			// square itself must fit the image whole, or the candidate is dropped.
			var surroundingWidth = this.MarkedImageConfiguration.DrawingRectangleSize * 4;
			var surroundingHeight = this.MarkedImageConfiguration.DrawingRectangleSize * 4;
			var subSurroundingWidth = (surroundingWidth - this.MarkedImageConfiguration.DrawingRectangleSize) / 2;
			var subSurroundingHeight = (surroundingHeight - this.MarkedImageConfiguration.DrawingRectangleSize) / 2;
			Point upperLeft = GetPerimeterRectangleUpperLeftPoint(actionPoint, pos);
			Rectangle rect = GetValidRectangle(upperLeft, baseImgRectangle);
			if (rect.IsEmpty)
			{
				return;
			}
			Rectangle surroundingRect = GetSurroundingValidRectangle(new Point(upperLeft.X - subSurroundingWidth, upperLeft.Y - subSurroundingHeight), surroundingWidth, surroundingHeight, baseImgRectangle);
			var ratedRect = new RatedRectangle(graphics, actionPoint, pos, rect, surroundingRect);
			perimeter.Add(ratedRect);
		}

		/// <summary>
		/// Chooses signs for a line direction from the action point's region. Near the top and away
		/// from the right edge it gives (1,1). Along the right edge, except the bottom-right
		/// corner, it gives (-1,1). In the bottom-right corner it gives (-1,-1). Everywhere else it
		/// gives (1,-1). Example on 800×600: (50,50) gives (1,1), (750,50) gives (-1,1), (50,300)
		/// gives (1,-1).
		/// </summary>
		private void SetDirectionsCoefficients(Point actionLocation, out int lineXDirection, out int lineYDirection, int screenSizeX, int screenSizeY)
		{
			if ((actionLocation.X < screenSizeX - MIN_X) && (actionLocation.Y < MIN_Y))
			{
				lineXDirection = 1;
				lineYDirection = 1;
				return;
			}
			if ((actionLocation.X >= screenSizeX - (MIN_X)) && (actionLocation.Y < screenSizeY - MIN_Y))
			{
				lineXDirection = -1;
				lineYDirection = 1;
				return;
			}
			if ((actionLocation.X >= screenSizeX - (MIN_X)) && (actionLocation.Y >= screenSizeY - MIN_Y))
			{
				lineXDirection = -1;
				lineYDirection = -1;
				return;
			}
			lineXDirection = 1;
			lineYDirection = -1;
		}

		/// <summary>
		/// Sizes the key-text box from the text length: 50 px for fewer than 5 characters,
		/// otherwise 10 px per character. The box is centred horizontally under the marker, 3 px
		/// below it, and 25 px high. Example: a 13-character text gives a width of 130; with a 40
		/// px marker the box starts 45 px left of the marker.
		/// </summary>
		private Rectangle GetPressedKeyRectangle(Rectangle actionIdRect, string text)
		{
			var rectanglePressedKeyWidth = 0;
			if (text.Length < 5)
			{
				rectanglePressedKeyWidth = 50;
			}
			else
			{
				rectanglePressedKeyWidth = 10 * text.Length;
			}

			var halfOfDeltaX = (rectanglePressedKeyWidth - actionIdRect.Width) / 2;
			var deltaY = 3;
			int centerX = actionIdRect.X - halfOfDeltaX;
			int centerY = actionIdRect.Y + actionIdRect.Height + deltaY;
			var constHeight = 25;
			return new Rectangle(centerX, centerY, rectanglePressedKeyWidth, constHeight);

		}

		/// <summary>
		/// The base file is opened and disposed inside the using block, and only the
		/// opacity-adjusted copy is drawn on and returned. All taken areas are recorded before any
		/// marker is drawn, because the rating of each marker depends on them. The caller owns the
		/// returned bitmap. Each action also gets its MarkedImageAvailable and reason fields set as
		/// a side effect.
		/// </summary>
		public Bitmap BuildMarkedImage(string baseImageFilePath, List<DrawInformation> drawInformations)
		{
			lastPositionedIndicator = new Rectangle();
			Bitmap img;
			using (Bitmap baseImage = new Bitmap(baseImageFilePath))
			{
				img = ImageHelper.ChangeOpacity(baseImage, baseImage.Width, baseImage.Height, this.MarkedImageConfiguration.ImageTransperancy);
			}
			foreach (var drawInformation in drawInformations)
			{
				MarkActionRectangle(drawInformation, img);
			}

			foreach (var drawInformation in drawInformations)
			{
				HandleAction(drawInformation, img);
			}
			return img;
		}



		/// <summary>
		/// Actions with a null location, or whose point lies outside the image, reserve no area.
		/// Drag-and-drop reserves a 50×25 box at both ends. Text input reserves the whole field.
		/// Every other type reserves a 50×25 box offset 30 px left and 12 px up from the point.
		/// </summary>
		private void MarkActionRectangle(DrawInformation action, Bitmap baseImage)
		{
			string reason;
			if ((action.Location != null) && IsMarkedImageAvailable(action, baseImage, out reason))
			{

				if (action.Type == DrawActionType.DRAG_AND_DROP)
				{
					var rectangle = new Rectangle(action.DragLocation.X - 30, action.DragLocation.Y - 12, 50, 25);
					this.takenAreas.Add(rectangle);
					var dropRectangle = new Rectangle(action.DropLocation.X - 30, action.DropLocation.Y - 12, 50, 25);
					this.takenAreas.Add(dropRectangle);
				}
				else if (action.Type == DrawActionType.TYPE_IN_INPUT)
				{
					var rectangle = new Rectangle(action.Location.X, action.Location.Y, action.Width, action.Height);
					this.takenAreas.Add(rectangle);
				}
				else
				{
					var rectangle = new Rectangle(action.Location.X - 30, action.Location.Y - 12, 50, 25);
					this.takenAreas.Add(rectangle);
				}
			}
		}



		/// <summary>
		/// A fresh Graphics is created and disposed for each action, with anti-aliasing turned on
		/// before drawing.
		/// </summary>
		private void HandleAction(DrawInformation drawInformation, Bitmap baseImage)
		{
			string reason;
			if (IsMarkedImageAvailable(drawInformation, baseImage, out reason))
			{
				using (var graphics = Graphics.FromImage(baseImage))
				{
					graphics.SmoothingMode = SmoothingMode.AntiAlias;
					DrawIndicator(graphics, drawInformation, baseImage);
					drawInformation.MarkedImageAvailable = true;
				}
			}
			else
			{
				drawInformation.NoMarkedImageReason = reason;
				drawInformation.MarkedImageAvailable = false;
			}
		}
		/// <summary>
		/// Picks the candidate with the lowest Rank, despite the method's name. A later candidate
		/// replaces the current one only when strictly lower, so ties keep the earliest. The list
		/// must not be empty, because it reads element 0 first; DrawIndicator ensures this with its
		/// fallback.
		/// </summary>
		private RatedRectangle GetMaxRatedRectangle(List<RatedRectangle> ratedRectangles)
		{
			var rank = ratedRectangles[0].Rank;
			var bestRect = ratedRectangles[0];
			foreach (var ratedRect in ratedRectangles)
			{
				if (ratedRect.Rank < rank)
				{
					bestRect = ratedRect;
					rank = ratedRect.Rank;
				}
			}
			return bestRect;
		}

		/// <summary>
		/// Each candidate collects every placed marker and every taken area that touches its
		/// surrounding rectangle, not just its own square. Its rank is then computed from those.
		/// calcRank must run after both loops so it sees all conflicts.
		/// </summary>
		private void RatePerimeterRectangles(ref List<RatedRectangle> perimeterRects, Graphics graphics)
		{
			foreach (var rect in perimeterRects)
			{
				foreach (var indicator in this.indicatorsInUse)
				{
					if (rect.SurroundingRect.IntersectsWith(indicator))
					{
						rect.AddIndicator(indicator);
					}
				}
				foreach (var taken in this.takenAreas)
				{
					if (rect.SurroundingRect.IntersectsWith(taken))
					{
						rect.AddTakenArea(taken);
					}
				}
				rect.calcRank();
			}
		}

		private bool IsSpecialKeyAction(DrawInformation drawInformation)
		{
			return drawInformation.SpecialKey;
		}

		/// <summary>
		/// Trims only space characters, then cuts the text to KeyLengthLimit and appends "...".
		/// Non-special text is wrapped in quotes. Example: limit 10 and "  hello world  " give
		/// "hello worl..." and, if not special, "\"hello worl...\"".
		/// </summary>
		private string GetKeyText(DrawInformation drawInformation, bool specialKey)
		{
			var ret = drawInformation.Text.TrimStart(' ').TrimEnd(' ');
			if (ret.Length > this.MarkedImageConfiguration.KeyLengthLimit)
			{
				ret = ret.Substring(0, this.MarkedImageConfiguration.KeyLengthLimit) + "...";
			}

			if (!specialKey)
			{
				ret = "\"" + ret + "\"";
			}
			return ret;
		}

		/// <summary>
		/// Draws one action's marker. Its position comes from CalcActionLocation, and its square is
		/// the best rated perimeter candidate. The chosen square is added to indicatorsInUse and
		/// stored as lastPositionedIndicator before any drawing, so later actions avoid it and
		/// actions without a location follow it. Mouse actions use red, others blue. Only the fill
		/// colours are translucent.
		/// </summary>
		private void DrawIndicator(Graphics graphics, DrawInformation drawInformation, Bitmap baseImage)
		{
			// A location of -1 on either axis counts the same as having no location at all.
			var hasLocation = (drawInformation.Location != null) && (drawInformation.Location.X != -1) && (drawInformation.Location.Y != -1);
			Point actionLocation = CalcActionLocation(drawInformation, hasLocation);
			List<RatedRectangle> perimeterRects = CalcPerimeterRectangels(graphics, actionLocation, baseImage);
			// When no candidate spot fits inside the image, a spot at the action point is used.
			if (perimeterRects.Count == 0)
			{
				var fallbackRect = GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize, baseImage);
				perimeterRects.Add(new RatedRectangle(graphics, actionLocation, ClockwisePosition.TopRight, fallbackRect, fallbackRect));
			}
			// The fallback candidate uses the same square for both marker and surrounding area, so
			// only conflicts that touch the square itself affect its rank.
			RatePerimeterRectangles(ref perimeterRects, graphics);
			RatedRectangle perimeterRect = GetMaxRatedRectangle(perimeterRects);
			this.indicatorsInUse.Add(perimeterRect.Rectangle);
			Color fillColor = drawInformation.IsMouseAction ? Color.FromArgb(150, Color.Red) : Color.FromArgb(90, Color.Blue);
			Color boundaryColor = drawInformation.IsMouseAction ? Color.Red : Color.Blue;
			int lineXDirection;
			int lineYDirection;
			SetDirectionsCoefficients(actionLocation, out lineXDirection, out lineYDirection, baseImage.Width,
					baseImage.Height);
			Rectangle actionIdRect = perimeterRect.Rectangle;
			lastPositionedIndicator = actionIdRect;
			var actionRect = new Rectangle();
			// Key and text actions draw a filled marker with the action number. A box showing the
			// key text is drawn below the marker for special keys, and for any key action without
			// a location, since no line can point anywhere then.
			if (drawInformation.Type == DrawActionType.KEY_PRESSED_ACTION || drawInformation.Type == DrawActionType.TYPE_TEXT_ACTION)
			{
				var isSpecialKeyAction = IsSpecialKeyAction(drawInformation);
				DrawKeyClickRectangle(graphics, actionIdRect, fillColor, boundaryColor, isSpecialKeyAction);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionIdRect);


				if (isSpecialKeyAction || (!hasLocation))
				{
					// rect with the key's text
					string text = GetKeyText(drawInformation, isSpecialKeyAction);
					text = text.TrimStart(' ').TrimEnd(' ');
					var pressedKeyRect = GetPressedKeyRectangle(actionIdRect, text);
					DrawKeyRectangleAndText(graphics, text, pressedKeyRect, fillColor);
				}

				if (hasLocation)
				{
					DrawActionEclipse(graphics, actionRect, boundaryColor);
					var dashedPen = GetDashedLinePen(boundaryColor, 1);
					DrawLine(dashedPen, graphics, actionLocation, perimeterRect.RectangleEndLinePoint);
				}
			}
			else if (drawInformation.Type == DrawActionType.TYPE_IN_INPUT)
			{
				// The input field outline is drawn from its stored location and size. The dotted
				// line starts at the field's centre, which CalcActionLocation computed.
				var drawInformationRect = new Rectangle(drawInformation.Location.X, drawInformation.Location.Y, drawInformation.Width, drawInformation.Height);
				DrawKeyboardRectangle(graphics, drawInformationRect, boundaryColor);
				DrawKeyClickRectangle(graphics, actionIdRect, fillColor, boundaryColor, false);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionIdRect);
				var dashedPen = GetDashedLinePen(boundaryColor, 1);
				DrawLine(dashedPen, graphics, actionLocation, perimeterRect.RectangleEndLinePoint);
			}
			else if (drawInformation.Type == DrawActionType.DRAG_AND_DROP)
			{
				// Draws a black arrow from the drag point to the drop point, then a white marker
				// at the chosen spot. A double-headed arrow beside the marker shows the movement
				// axis. A dotted line runs from the midpoint of the drag line to the marker.
				var dropLocation = new Point(drawInformation.DropLocation.X, drawInformation.DropLocation.Y);
				var location = new Point(drawInformation.DragLocation.X, drawInformation.DragLocation.Y);

				actionIdRect = perimeterRect.Rectangle;
				var arrowPen = this.GetSingleArrowedLinePen(Color.Black);
				DrawLine(arrowPen, graphics, location, dropLocation);

				var middlePoint = calcMiddlePointOfLine(dropLocation, location);
				DrawDnDEllipse(graphics, actionIdRect, Color.White, Color.Black);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionIdRect);
				DrawDragAndDropArrow(actionIdRect, graphics, boundaryColor, location, dropLocation);
				var dashedPen = GetDashedLinePen(boundaryColor, 1);
				DrawDndLine(dashedPen, graphics, middlePoint, perimeterRect.RectangleEndLinePoint);
			}
			else if (drawInformation.Type == DrawActionType.LEFT_CLICK)
			{
				// Clicks draw a small dot, a quarter of the marker size, at the click point. The
				// dotted line is drawn before the marker so the marker covers its end.
				actionRect = GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize / 4, baseImage);
				DrawActionEclipse(graphics, actionRect, boundaryColor);
				var dashedPen = GetDashedLinePen(boundaryColor, 1);
				DrawLine(dashedPen, graphics, actionLocation, perimeterRect.RectangleEndLinePoint);
				DrawLeftClickEllipse(graphics, actionIdRect, fillColor, boundaryColor);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionIdRect);
			}
			else if (drawInformation.Type == DrawActionType.DOUBLE_CLICK)
			{
				// Double clicks use a translucent white marker with two small filled circles
				// stacked inside it, instead of the solid fill used for single clicks.
				actionRect = GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize / 4, baseImage);
				DrawActionEclipse(graphics, actionRect, Color.FromArgb(150, boundaryColor));
				var dashedPen = GetDashedLinePen(boundaryColor, 1);
				DrawLine(dashedPen, graphics, actionLocation, perimeterRect.RectangleEndLinePoint);
				DrawClickEllipse(graphics, actionIdRect, Color.FromArgb(150, Color.White), boundaryColor);
				DrawDoubleClickCircles(graphics, actionIdRect, boundaryColor);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionIdRect);
			}
			else if (drawInformation.Type == DrawActionType.RIGHT_CLICK)
			{
				// Right clicks fill the right half of the marker with the action colour, to tell
				// them apart from left clicks.
				actionRect = GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize / 4, baseImage);
				DrawActionEclipse(graphics, actionRect, boundaryColor);
				var dashedPen = GetDashedLinePen(boundaryColor, 1);
				DrawLine(dashedPen, graphics, actionLocation, perimeterRect.RectangleEndLinePoint);
				DrawRightClickArcs(graphics, actionIdRect, fillColor, boundaryColor);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionIdRect);
			}
			else if (drawInformation.Type == DrawActionType.DRAG)
			{
				// For Drag the counterpart point is taken from DragLocation. The marker is drawn
				// at the action point itself, sized by DrawingRectangleSize, rather than at the
				// chosen perimeter square. That square has still been recorded in indicatorsInUse
				// above.
				ActionLocation dropLocation = drawInformation.DragLocation;
				if (dropLocation == null)
				{
					Logger.Debug("Action: Drag, Error: dropLocation is null.");
					return;
				}

				actionRect = GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize, baseImage);
				DrawDnDEllipse(graphics, actionRect, Color.FromArgb(200, Color.White), boundaryColor);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionRect);
				DrawDndArrow(graphics, drawInformation.Location, dropLocation, boundaryColor, MouseActionTypeEnum.Drag, actionRect);
			}
			else if (drawInformation.Type == DrawActionType.DROP)
			{
				// Drop mirrors Drag. The arrow runs from DropLocation to the action's location,
				// and its tip ends just before the marker centre.
				ActionLocation dragLocation = drawInformation.DropLocation;
				if (dragLocation == null)
				{
					Logger.Debug("Action: Drop, Error: dragLocation is null.");
					return;
				}

				actionRect = GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize, baseImage);
				DrawDnDEllipse(graphics, actionRect, Color.FromArgb(200, Color.White), boundaryColor);
				DrawActionIdText(graphics, drawInformation.ActionIndex.ToString(), actionRect);
				DrawDndArrow(graphics, dragLocation, drawInformation.Location, boundaryColor, MouseActionTypeEnum.Drop, actionRect);
			}
		}

		/// <summary>
		/// Without a location, the point is set 100 px right of and below the last drawn marker.
		/// For the first such action in a call that marker is all zero, so the point is (100,100).
		/// Drag-and-drop then moves the point to the midpoint toward the drop location, and text
		/// input to the field centre.
		/// </summary>
		private Point CalcActionLocation(DrawInformation drawInformation, bool hasLocation)
		{
			Point actionLocation;
			if (!hasLocation)
			{
				Rectangle indicator = this.lastPositionedIndicator;
				actionLocation = new Point(indicator.X + 100, indicator.Y + 100);
			}
			else
			{
				actionLocation = new Point(drawInformation.Location.X, drawInformation.Location.Y);
			}

			if (drawInformation.Type == DrawActionType.DRAG_AND_DROP)
			{
				var dropLocation = drawInformation.DropLocation;
				if (dropLocation != null)
				{
					var dropPoint = new Point(dropLocation.X, dropLocation.Y);
					actionLocation = calcMiddlePointOfLine(actionLocation, dropPoint);
				}
			}
			else if (drawInformation.Type == DrawActionType.TYPE_IN_INPUT)
			{
				actionLocation = new Point(drawInformation.Location.X + (drawInformation.Width / 2), drawInformation.Location.Y + (drawInformation.Height / 2));
			}
			return actionLocation;
		}


		/// <summary>
		/// A move counts as horizontal only when the X distance exceeds DndDeltaX and the Y
		/// distance stays below DndDeltaY; otherwise the arrow is vertical. For Drag the arrow
		/// starts just past the marker centre and points in the direction of movement. For Drop it
		/// is shifted back so its tip stops width/5+5 px short of the centre. Example: width 40,
		/// arrow length 30, centre X 100, moving right: Drag runs 113→143, Drop runs 57→87.
		/// </summary>
		private void DrawDndArrow(Graphics graphics, ActionLocation dragLocation, ActionLocation dropLocation, Color color, MouseActionTypeEnum actionType, Rectangle actionRectangle)
		{
			Point arrowStartPoint = new Point();


			var deltaX = Math.Abs(dragLocation.X - dropLocation.X);
			var deltaY = Math.Abs(dragLocation.Y - dropLocation.Y);
			if ((deltaX > this.MarkedImageConfiguration.DndDeltaX) && (deltaY < this.MarkedImageConfiguration.DndDeltaY))
			{
				int horizontalDirection = 1;
				if (dropLocation.X < dragLocation.X)
				{
					horizontalDirection = -1;
				}

				// horizontal direction
				int arrowX = actionRectangle.X + (actionRectangle.Width / 2);
				if (actionType == MouseActionTypeEnum.Drag)
				{
					arrowX += horizontalDirection * ((actionRectangle.Width / 5) + 5);
				}
				else if (actionType == MouseActionTypeEnum.Drop)
				{
					arrowX -= horizontalDirection * (actionRectangle.Width / 5);
					arrowX -= horizontalDirection * (this.MarkedImageConfiguration.DrawingDndArrowLength + 5);
				}
				else
				{
					return;
				}
				arrowStartPoint = new Point(arrowX, actionRectangle.Y + (actionRectangle.Height / 2));
				DrawLine(GetSingleArrowedLinePen(color), graphics, arrowStartPoint, new Point(arrowStartPoint.X + horizontalDirection * this.MarkedImageConfiguration.DrawingDndArrowLength, arrowStartPoint.Y));
			}
			else
			{
				int verticalDirection = 1;
				if (dropLocation.Y < dragLocation.Y)
				{
					verticalDirection = -1;
				}
				var arrowY = actionRectangle.Y + (actionRectangle.Height / 2);
				if (actionType == MouseActionTypeEnum.Drag)
				{
					arrowY += verticalDirection * ((actionRectangle.Height / 5) + 5);
				}
				else if (actionType == MouseActionTypeEnum.Drop)
				{
					arrowY -= verticalDirection * (actionRectangle.Height / 5);
					arrowY -= verticalDirection * (this.MarkedImageConfiguration.DrawingDndArrowLength + 5);
				}
				else
				{
					return;
				}
				arrowStartPoint = new Point(actionRectangle.X + (actionRectangle.Width / 2), arrowY);
				DrawLine(GetSingleArrowedLinePen(color), graphics, arrowStartPoint, new Point(arrowStartPoint.X, arrowStartPoint.Y + verticalDirection * this.MarkedImageConfiguration.DrawingDndArrowLength));
			}
		}

		/// <summary>
		/// Draws a fixed 5 px arrow pointing right, with the configured arrow length, from the
		/// given start point.
		/// </summary>
		private void DrawDndArrow(Graphics graphics, Point arrowStartPoint, Color color)
		{
			global::System.Drawing.Pen myPen = new global::System.Drawing.Pen(color, 5);
			myPen.EndCap = LineCap.ArrowAnchor;
			graphics.DrawLine(myPen, arrowStartPoint.X, arrowStartPoint.Y, arrowStartPoint.X + this.MarkedImageConfiguration.DrawingDndArrowLength, arrowStartPoint.Y);
		}

		/// <summary>
		/// Example: a 45 px marker puts the first circle 5 px right and 9 px down from its corner,
		/// and the second 15 px below the first.
		/// </summary>
		private void DrawDoubleClickCircles(Graphics graphics, Rectangle actionIdRect, Color color)
		{
			var brush = new SolidBrush(color);
			var circle1 = new Rectangle(actionIdRect.X + (actionIdRect.Width / 9), actionIdRect.Y + actionIdRect.Height / 5,
				this.MarkedImageConfiguration.DrawingDoubleClickCircleSize,
				this.MarkedImageConfiguration.DrawingDoubleClickCircleSize);
			graphics.FillEllipse(brush, circle1);
			var circle2 = new Rectangle(circle1.X, circle1.Y + actionIdRect.Height / 3, circle1.Width, circle1.Height);
			graphics.FillEllipse(brush, circle2);
		}

		/// <summary>
		/// Integer division rounds the half distance down from the smaller coordinate on each axis.
		/// Example: (10,50) and (31,20) give (20,35).
		/// </summary>
		private Point calcMiddlePointOfLine(Point a, Point b)
		{
			Point middle = new Point();
			var leftX = Math.Min(a.X, b.X);
			var downY = Math.Min(a.Y, b.Y);
			middle.X = leftX + (Math.Abs(a.X - b.X) / 2);
			middle.Y = downY + (Math.Abs(a.Y - b.Y) / 2);
			return middle;
		}

		/// <summary>
		/// Only an action that has a location, with a point outside the image, is rejected. Actions
		/// with no location, or with -1 coordinates, always pass and get an empty reason.
		/// </summary>
		private bool IsMarkedImageAvailable(DrawInformation drawInformation, Bitmap baseImage, out string reason)
		{
			if ((drawInformation.Location != null) && (drawInformation.Location.X != -1) && (drawInformation.Location.Y != -1))
			{
				var actionLocation = new Point(drawInformation.Location.X, drawInformation.Location.Y);
				var actionRectange = this.GetActionRectangle(actionLocation, this.MarkedImageConfiguration.DrawingRectangleSize, baseImage);
				if (actionRectange.Equals(Rectangle.Empty))
				{
					reason = "Action was made outside the visiable image";
					return false;
				}
			}
			reason = string.Empty;
			return true;
		}

		/// <summary>
		/// Returns Rectangle.Empty when the point is outside the image; Contains excludes the right
		/// and bottom edge. Otherwise it centres a square of the given size on the point, with
		/// negative corners raised to 0. If the square still crosses the right or bottom edge, it
		/// is shifted back inside. Example: width 800, X 790, size 40 gives X 770, which is moved
		/// to 760.
		/// </summary>
		private Rectangle GetActionRectangle(Point location, int size, Bitmap baseImage)
		{
			var imageHeight = baseImage.Height;
			var imageWidth = baseImage.Width;
			var imageRectangle = new Rectangle(0, 0, imageWidth, imageHeight);
			if (!imageRectangle.Contains(new Point(location.X, location.Y)))
			{
				return Rectangle.Empty;
			}
			var halfSize = size / 2;
			var rectLocation = new Rectangle(Math.Max(location.X - halfSize, 0), Math.Max(location.Y - halfSize, 0), size, size);
			if (imageRectangle.Contains(rectLocation))
			{
				return rectLocation;
			}
			if (imageRectangle.IntersectsWith(rectLocation))
			{
				var x = rectLocation.X;
				var y = rectLocation.Y;
				if (rectLocation.X < 0)
				{
					x = 0;
				}
				if (rectLocation.X + size > imageWidth)
				{
					x = imageWidth - size;
				}
				if (rectLocation.Y < 0)
				{
					y = 0;
				}
				if (rectLocation.Y + size > imageHeight)
				{
					y = imageHeight - size;
				}
				return new Rectangle(x, y, size, size);
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// 3 px line with a round dot at the start and a 4×4 arrowhead at the end.
		/// </summary>
		private Pen GetSingleArrowedLinePen(Color color)
		{
			var customArrow = new AdjustableArrowCap(4, 4);
			Pen pen = new Pen(color, 3.0f);
			pen.StartCap = LineCap.RoundAnchor;
			pen.CustomEndCap = customArrow;
			return pen;
		}

		/// <summary>
		/// Thin 1 px line with arrowheads at both ends, used to show the drag-and-drop axis beside
		/// the marker.
		/// </summary>
		private Pen GetDoubleArrowedLinePen(Color color)
		{
			var customArrow = new AdjustableArrowCap(4, 4);
			Pen pen = new Pen(color, 1f);
			pen.CustomStartCap = customArrow;
			pen.CustomEndCap = customArrow;
			return pen;
		}

		private Pen GetDashedLinePen(Color color, int width)
		{
			Pen pen = new Pen(color, width);
			pen.DashStyle = DashStyle.Dot;
			return pen;
		}

		/// <summary>
		/// The outline is drawn before the translucent white fill, so the fill covers the inner
		/// part of the 3 px border.
		/// </summary>
		private void DrawKeyRectangleAndText(Graphics graphics, string text, Rectangle keyRectangle, global::System.Drawing.Color color)
		{
			graphics.DrawRectangle(new Pen(color, 3), keyRectangle);
			var keyLightBrush = new SolidBrush(Color.FromArgb(200, Color.White));
			graphics.FillRectangle(keyLightBrush, keyRectangle);
			DrawSpecialKeyText(graphics, text, keyRectangle);
		}

		/// <summary>
		/// GDI+ angles run clockwise from the positive X axis. The first pie (90° to 270°) covers
		/// the left half and the second (270° to 90°) the right half.
		/// </summary>
		private void DrawRightClickArcs(Graphics graphics, Rectangle surroundingBigRectangle, global::System.Drawing.Color fillColor, global::System.Drawing.Color bounaryColor)
		{
			graphics.FillPie(new SolidBrush(Color.FromArgb(90, Color.White)), surroundingBigRectangle, 90, 180);
			graphics.FillPie(new SolidBrush(fillColor), surroundingBigRectangle, 270, 180);
			graphics.DrawEllipse(new Pen(bounaryColor, 1), surroundingBigRectangle);
		}
		private void drawTriangle(Graphics graphics, global::System.Drawing.Color color, PointF p1, PointF p2, PointF p3)
		{
			var brush = new SolidBrush(color);
			var trianglePoints = new PointF[] { p1, p2, p3 };
			FillMode fillMode = FillMode.Winding;
			graphics.FillPolygon(brush, trianglePoints, fillMode);
		}

		/// <summary>
		/// The apex sits midway between the two base points' X values, moved height pixels from the
		/// left point's Y. A verticalDirection of 1 points it down and -1 points it up.
		/// </summary>
		private void drawTriangle(Graphics graphics, global::System.Drawing.Color color, PointF left, PointF right, int height, int verticalDirection)
		{
			var brush = new SolidBrush(color);
			var top = new PointF((left.X + right.X) / 2, left.Y + height * verticalDirection);
			var trianglePoints = new PointF[] { left, right, top };
			FillMode fillMode = FillMode.Winding;
			graphics.FillPolygon(brush, trianglePoints, fillMode);
		}

		private void DrawActionEclipse(Graphics graphics, Rectangle actionRectangle, Color color)
		{
			var brush = new SolidBrush(color);
			graphics.FillEllipse(brush, actionRectangle);
		}

		private void DrawDragAndDropArrow(Rectangle actionIdRect, Graphics graphics, Color color, Point dragLocation, Point dropLocation)
		{
			var displacment = 7;
			var deltaX = Math.Abs(dragLocation.X - dropLocation.X);
			var deltaY = Math.Abs(dragLocation.Y - dropLocation.Y);
			if ((deltaX > this.MarkedImageConfiguration.DndDeltaX) && (deltaY < this.MarkedImageConfiguration.DndDeltaY))
			{
				var point1 = new Point(actionIdRect.X, actionIdRect.Y - displacment);
				var point2 = new Point(actionIdRect.X + actionIdRect.Width, actionIdRect.Y - displacment);
				DrawLine(GetDoubleArrowedLinePen(color), graphics, point1, point2);
			}
			else
			{
				var point1 = new Point(actionIdRect.X + actionIdRect.Width + displacment, actionIdRect.Y);
				var point2 = new Point(actionIdRect.X + actionIdRect.Width + displacment, actionIdRect.Y + actionIdRect.Height);
				DrawLine(GetDoubleArrowedLinePen(color), graphics, point1, point2);
			}
		}

		private void DrawDndLine(Pen pen, Graphics graphics, Point p1, Point p2)
		{
			DrawLine(pen, graphics, p1, p2);
		}

		private void DrawLine(Pen pen, Graphics graphics, Point p1, Point p2)
		{
			graphics.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		/// <summary>
		/// Special keys get a dashed 2 px border, so they stand out from typed text.
		/// </summary>
		private void DrawKeyClickRectangle(Graphics graphics, Rectangle actionIdRect, global::System.Drawing.Color fillColor, global::System.Drawing.Color boundaryColor, bool isSpecialKey)
		{
			var brush = new SolidBrush(fillColor);
			graphics.FillRectangle(brush, actionIdRect);
			if (isSpecialKey)
			{
				graphics.DrawRectangle(GetDashedLinePen(boundaryColor, 2), actionIdRect);
			}
		}

		private void DrawKeyboardRectangle(Graphics graphics, Rectangle actionRectangle, global::System.Drawing.Color boundaryColor)
		{
			graphics.DrawRectangle(new Pen(boundaryColor, 1), actionRectangle);
		}

		private void DrawClickEllipse(Graphics graphics, Rectangle actionIdRect, Color fillColor, Color boundaryColor)
		{
			var brush = new SolidBrush(fillColor);
			graphics.FillEllipse(brush, actionIdRect);
			graphics.DrawEllipse(new Pen(boundaryColor, 1), actionIdRect);
		}

		private void DrawLeftClickEllipse(Graphics graphics, Rectangle surroundingBigRectangle, global::System.Drawing.Color fillColor, global::System.Drawing.Color boundaryColor)
		{
			graphics.FillEllipse(new SolidBrush(fillColor), surroundingBigRectangle);
			graphics.DrawEllipse(new Pen(boundaryColor, 1), surroundingBigRectangle);
		}

		private void DrawDnDEllipse(Graphics graphics, Rectangle surroundingBigRectangle, global::System.Drawing.Color fillColor, global::System.Drawing.Color boundaryColor)
		{
			var brush = new SolidBrush(fillColor);
			graphics.FillEllipse(brush, surroundingBigRectangle);
			graphics.DrawEllipse(new Pen(boundaryColor, 1), surroundingBigRectangle);
		}

		private void DrawActionIdText(Graphics graphics, string text, Rectangle actionIdRect)
		{
			DrawText(graphics, text, actionIdRect, getFontForActionId());
		}

		private void DrawSpecialKeyText(Graphics graphics, string text, Rectangle actionIdRect)
		{
			DrawText(graphics, text, actionIdRect, getFontForSpecialKey());
		}

		/// <summary>
		/// Centres the text both ways within the rectangle, in black.
		/// </summary>
		private void DrawText(Graphics graphics, string text, Rectangle actionIdRect, Font font)
		{
			var format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = StringAlignment.Center;
			graphics.DrawString(text, font, new SolidBrush(Color.Black), actionIdRect, format);
		}

		/// <summary>
		/// Sizes are in pixels, so the text keeps the same size whatever the image's DPI.
		/// </summary>
		private Font getFontForActionId()
		{
			return new Font(new FontFamily("Arial"), 20, FontStyle.Bold, GraphicsUnit.Pixel);
		}

		private Font getFontForSpecialKey()
		{
			return new Font(new FontFamily("Arial"), 16, FontStyle.Regular, GraphicsUnit.Pixel);
		}


		/// <summary>
		/// Draws a 5 px arc on a copy of the rectangle shifted 8 px left, sweeping from 105° to
		/// 245°, which lies along its left side.
		/// </summary>
		private void DrawDoubleClickArc(Graphics graphics, global::System.Drawing.Rectangle actionIdRect, global::System.Drawing.Color color)
		{
			var left = new global::System.Drawing.Rectangle(actionIdRect.X - 8, actionIdRect.Y, actionIdRect.Width, actionIdRect.Height);
			Pen pen = new Pen(color, 5);
			var startAngle = 105f;
			var sweepAngle = 140f;
			graphics.DrawArc(pen, left, startAngle, sweepAngle);
		}

	}
}
