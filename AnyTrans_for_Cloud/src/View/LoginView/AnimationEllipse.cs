/*
 * Animates a small dot that travels in a straight line from a start point to an end point while
 * fading out, then takes itself out of its panel. The constructor builds a 6×6 ellipse filled with
 * the model's PanelBackground and inserts it into the model's ParentPanel; the animation starts
 * only once the ellipse has loaded. Its length is 18 ms per unit of straight-line distance, so
 * start (0,0) and end (30,40) are 50 apart and give 900 ms.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace AnyTrans_for_Cloud.View.LoginView
{
	public class AnimationEllipse
	{
		private Ellipse ellipse;

		private EllipseModel ellipseModel;

		/// <summary>
		/// The animation length in milliseconds, worked out in Ellipse_Loaded; identical start and
		/// end points give zero.
		/// </summary>
		private double time;

		public AnimationEllipse(EllipseModel ellipseModel)
		{
			this.ellipseModel = ellipseModel;
			Initialization();
		}

		private void Initialization()
		{
			ellipse = new Ellipse
			{
				Width = 6.0,
				Height = 6.0
			};
			ellipse.HorizontalAlignment = HorizontalAlignment.Center;
			ellipse.VerticalAlignment = VerticalAlignment.Center;
			ellipse.Fill = ellipseModel.PanelBackground;
			ellipse.Loaded += Ellipse_Loaded;
			ellipse.RenderTransformOrigin = new Point(0.5, 0.5);
			// Index 0 puts the dot first in the panel's child order, beneath later children that
			// share its z-index.
			ellipseModel.ParentPanel.Children.Insert(0, ellipse);
		}

		private void Ellipse_Loaded(object sender, RoutedEventArgs e)
		{
			double deltaX = Math.Abs(ellipseModel.StartPoint.X - ellipseModel.EndPoint.X);
			double deltaY = Math.Abs(ellipseModel.StartPoint.Y - ellipseModel.EndPoint.Y);
			// The distance is the Pythagorean length of the start-to-end offset, scaled by 18 ms
			// per unit.
			time = Math.Sqrt(deltaX * deltaX + deltaY * deltaY) * 18.0;
			TranslateTransform translateTransform = new TranslateTransform();
			ellipse.RenderTransform = translateTransform;
			DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
			EasingDoubleKeyFrame keyFrame = new EasingDoubleKeyFrame();
			// A single key frame at the end fades opacity linearly from its current value to 0
			// over the whole run.
			keyFrame.Value = 0.0;
			keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(time));
			doubleAnimationUsingKeyFrames.KeyFrames.Add(keyFrame);
			// The path is relative to where the ellipse is laid out, so it begins at (0,0) and
			// ends at the end-minus-start offset.
			Point endPoint = new Point(ellipseModel.EndPoint.X - ellipseModel.StartPoint.X, ellipseModel.EndPoint.Y - ellipseModel.StartPoint.Y);
			PolyLineSegment segment = new PolyLineSegment();
			segment.Points.Add(endPoint);
			PathFigure pathFigure = new PathFigure();
			pathFigure.StartPoint = new Point(0.0, 0.0);
			pathFigure.Segments.Add(segment);
			PathGeometry pathGeometry = new PathGeometry();
			pathGeometry.Figures.Add(pathFigure);
			DoubleAnimationUsingPath doubleAnimationUsingPath = new DoubleAnimationUsingPath();
			doubleAnimationUsingPath.Duration = new Duration(TimeSpan.FromMilliseconds(time));
			doubleAnimationUsingPath.PathGeometry = pathGeometry;
			// The same geometry drives two animations, one supplying the X of the translate
			// transform and the other the Y, so the dot follows the line.
			doubleAnimationUsingPath.Source = PathAnimationSource.X;
			DoubleAnimationUsingPath doubleAnimationUsingPath2 = new DoubleAnimationUsingPath();
			doubleAnimationUsingPath2.Duration = new Duration(TimeSpan.FromMilliseconds(time));
			doubleAnimationUsingPath2.PathGeometry = pathGeometry;
			doubleAnimationUsingPath2.Source = PathAnimationSource.Y;
			Storyboard.SetTarget(doubleAnimationUsingKeyFrames, ellipse);
			Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath(UIElement.OpacityProperty));
			Storyboard.SetTarget(doubleAnimationUsingPath, ellipse);
			Storyboard.SetTargetProperty(doubleAnimationUsingPath, new PropertyPath("RenderTransform.X", new object[0]));
			Storyboard.SetTarget(doubleAnimationUsingPath2, ellipse);
			Storyboard.SetTargetProperty(doubleAnimationUsingPath2, new PropertyPath("RenderTransform.Y", new object[0]));
			Storyboard storyboard = new Storyboard();
			storyboard.Children.Add(doubleAnimationUsingKeyFrames);
			storyboard.Children.Add(doubleAnimationUsingPath);
			storyboard.Children.Add(doubleAnimationUsingPath2);
			storyboard.Completed += delegate
			{
				// Once all three animations finish, the ellipse is removed from the panel it was
				// added to.
				ellipseModel.ParentPanel.Children.Remove(ellipse);
			};
			storyboard.Begin();
		}
	}
}
