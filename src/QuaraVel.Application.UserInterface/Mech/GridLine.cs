/*
 * Stores a grid line's end points and places its label relative to the first end point, using a
 * different offset for horizontal and vertical lines.
 */
namespace QuaraVel.Application.UserInterface.Mech
{
	public class GridLine
	{
		public double X1 { get; set; }

		public double Y1 { get; set; }

		public double X2 { get; set; }

		public double Y2 { get; set; }

		public string LabelContent { get; set; }
		public double LabelX { get; set; }
		public double LabelY { get; set; }

		public GridLine(double x1, double y1, double x2, double y2, string label, bool isHorisontal = true)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			LabelContent = label;

			if (isHorisontal)
			{
				// Example: a start of (100, 50) puts the label at (65, 41).
				LabelX = X1 - 35.0;
				LabelY = Y1 - 9.0;
			}
			else
			{
				LabelX = X1 - 15.0;
				LabelY = Y1 + 0.0;
			}
		}
	}
}
