/*
 * Computes and formats the angle at the middle of three selected points, measured in 3-D rather
 * than on the screen. CalculateValue turns each image point and its optional per-point distance
 * into a 3-D coordinate through PointCoordinates. It then measures the angle at the second point
 * with AngleABC and folds it according to ShowAcute before storing the text in _valDisp.
 * AdjustDisplayPosition places that text on screen, and IsLargeEnough rejects point sets whose
 * screen spacing is below MinimumSizeDisplay. ShowAcute is saved to and read from XML after the
 * base annotation's elements.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Globalization;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary> A MeasAngleAnnotation computes the angle between three user-selected points.  The angle is determined in the unrotated
    /// 3-D co-ordinate system of the image. (so a rotation of say 90 degrees will not alter the displayed angle). <br />
    /// Note that the three points that the user must select may not lie on the same plane and also may <br />
    /// vary in height (above or below graph plane, or image file plane before any registration has been done).
    /// </summary>
    public class MeasAngleAnnotation : MeasurementAnnotation
    {
        #region Data

        /// <summary>
        /// True keeps the angle at or below 180 degrees; false shows 360 minus that angle. It is
        /// copied by the copy constructor and saved as the showAcute XML element.
        /// </summary>
        protected bool _showAcute = true;

        #endregion Data

        #region Properties
        public bool ShowAcute
        {
            get { return this._showAcute; }
            set
            {
                // Only a real change notifies the container; the displayed text is not recomputed
                // inside this setter.
                if ( this._showAcute != value )
                {
                    this._showAcute = value;
                    this._container.ProcessExternalAnnotationChange();
                }
            }
        }

        public override string BaseName
        {
            get { return Properties.Resources.AnnotationSafeName_MeasAng; }
        }
        public override int MinPoints
        {
            get { return 3; }
        }
        public override int MaxPoints
        {
            get { return 3; }
        }
        public override bool IsLargeEnough
        {
            get
            {
                // Screen points are produced on demand by asking the container to position this
                // annotation.
                if ( this._ptsScreen == null)
                    this._container.PositionAnnotation(this);
                float dist;
                // While the user is still placing points only the first segment exists, so only
                // its length is tested.
                if ( Creating )
                {   
                    if ( this._numPts < 2 )
                        return false;
                    dist = DrawingMath.Distance( this._ptsScreen[1], this._ptsScreen[0] );
                    return dist >= this.MinimumSizeDisplay;
                }

                // Once created, the shortest of the three pairwise screen distances must reach
                // MinimumSizeDisplay. Example with a minimum of 5: points (0,0), (10,0) and (0,3)
                // give 10, about 10.4 and 3, so the result is false.
                if ( this._numPts < 3 )
                    return false;
                float minDist = float.MaxValue;
                dist = DrawingMath.Distance( this._ptsScreen[1], this._ptsScreen[0] );
                if ( dist < minDist ) minDist = dist;
                dist = DrawingMath.Distance( this._ptsScreen[2], this._ptsScreen[1] );
                if ( dist < minDist ) minDist = dist;
                dist = DrawingMath.Distance( this._ptsScreen[2], this._ptsScreen[0] );
                if ( dist < minDist ) minDist = dist;
                return minDist >= this.MinimumSizeDisplay;
            }
        }
        #endregion Properties

        #region Methods
        public override void CalculateValue()
        {
            // Without image points the container positions the annotation; otherwise the label is
            // moved only when AutoDisplayPosition is set.
            if ( this.PointsImage == null )
            {
                this._container.PositionAnnotation( this );
            } else if ( this.AutoDisplayPosition )
                this.AdjustDisplayPosition();
            // All three points and three distance entries are needed; with fewer, _valDisp keeps
            // its previous text.
            if ( this.PointsImage.Length < MinPoints || this.PointDistances.Length < MinPoints )
                return;
            // Entries of PointDistances may be null, in which case PointCoordinates places the
            // point on the plane at the container's default distance.
            double[] p1 = this.PointCoordinates( this.PointsImage[0], this.PointDistances[0] );
            double[] p2 = this.PointCoordinates( this.PointsImage[1], this.PointDistances[1] );
            double[] p3 = this.PointCoordinates( this.PointsImage[2], this.PointDistances[2] );
            // Without pixel scaling the angle is unknown.
            if ( p1 == null || p2 == null || p3 == null )
            {
                this._valDisp = "??.??";
                return;
            }
            // AngleABC uses the second point as the vertex and returns a Math.Acos result, so
            // degrees lies between 0 and 180 here.
            double radians = this.AngleABC( p1, p2, p3 );
            double degrees = DrawingMath.RadToDeg( radians );
            if ( degrees < 0.0 )
                degrees += 360.0;
            // Example: 60 degrees stays 60 when ShowAcute is true and becomes 300 when it is
            // false; exactly 180 is unchanged either way.
            if ( ( this._showAcute && degrees > 180 ) || ( !this._showAcute && degrees < 180 ) )
                degrees = 360.0 - degrees;
            // Two decimals in the current culture's number format, followed by a degree sign.
            this._valDisp = degrees.ToString( "f2" ) + "°";
        }
        // location for angle will be of no interest, so default works well - returns to annot constructor location
        public override void AdjustDisplayPosition()
        {
            // Both branches clear the image-space display position and set only the screen one.
            this._valDispImage = null;
            if ( this._showAcute )
            {
                this._valDispScreen = this.AveragePointScreen;
                return; // don't fall thru
            }
            // For the reflex angle the vertex (screen point 1) and AveragePointScreen are passed
            // to DrawingMath.ExtendLine with their separation as the length. The position is
            // therefore derived from the vertex-to-average line rather than taken from the average
            // point directly.
            PointF vp1 = this.PointsScreen[1];
            PointF vp2 = AveragePointScreen;
            float dx = vp2.X - vp1.X;
            float dy = vp2.Y - vp1.Y;
            float dist = (float) Math.Sqrt( dx * dx + dy * dy );
            PointF dispPt = DrawingMath.ExtendLine( vp2, vp1, dist );
            this._valDispScreen = dispPt;
        }
        // If dist is null, this just converts a point to a 3-vector of doubles
        private double[] PointCoordinates( PointF ptImg, DistanceInfo dist )
        {
            double width, height;
            // A null return here makes CalculateValue show the angle as unknown.
            if ( !this._container.GetPixelScalingInfo( out width, out height ) )
                return null;
            DistanceInfo distDef = this._container.DefaultDistanceInfo;
            // Feet are multiplied by 12000 and metres by 39370.07874015748; the ratio of these
            // factors is the number of feet in a metre, so zs has the same unit whichever unit the
            // container uses.
            double zs = distDef.DistanceUnit == enDistanceUnits.Feet ? distDef.Distance * 12000d : distDef.Distance * 39370.07874015748;
            Size size = this._container.TargetControl.ImageSize;
            PointF center = new PointF( size.Width /2.0f, size.Height/ 2.0f );
            // Offsets are taken from the image centre with Y flipped, so a point above the centre
            // has a positive ys.
            double xs = ptImg.X - center.X;
            double ys = center.Y - ptImg.Y;
            // Each pixel of offset is scaled by zs * (width / 1000) / height, giving lateral
            // lengths in the unit of zs at the default distance.
            double xd = xs * zs * ( width / 1000 ) / height;
            double yd = ys * zs * ( width / 1000 ) / height;
            if ( dist == null )
                return new double[] { xd, yd, zs };
            // With a per-point distance, th1 and th2 are the point's horizontal and vertical
            // angles off the image axis. The point is placed at range zd using their sines, with
            // depth the average of the two cosine terms. Example: a point at the image centre
            // gives th1 = th2 = 0 and so (0, 0, zd).
            double zd = dist.DistanceUnit == enDistanceUnits.Feet ? dist.Distance * 12000d : dist.Distance * 39370.07874015748;
            double th1 = Math.Atan2( xd, zs );
            double th2 = Math.Atan2( yd, zs );
            double zx = zd * Math.Sin( th1 );
            double zy = zd * Math.Sin( th2 );
            double zz = zd * Math.Cos( th1 );
            double zzb = zd * Math.Cos( th2 );
            double zzc = ( zz + zzb ) / 2.0;
            return new double [] { zx, zy, zzc };
        }

        /// <summary>
        /// Angle at b between the rays towards a and c, in radians from 0 to pi, taken from the dot
        /// product of the two unit vectors. If a or c coincides with b, a length is zero and the
        /// result is NaN.
        /// </summary>
        private double AngleABC( double[] a, double[] b, double[] c )
        {
            double[] ba = new double [] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
            double[] bc = new double [] { c[0] - b[0], c[1] - b[1], c[2] - b[2] };
            double lba = Math.Sqrt( ba[0] * ba[0] + ba[1] * ba[1] + ba[2] * ba[2] );
            double lbc = Math.Sqrt( bc[0] * bc[0] + bc[1] * bc[1] + bc[2] * bc[2] );
            double[] uba = new double [] { ba[0] / lba, ba[1] / lba, ba[2] / lba };
            double[] ubc = new double [] { bc[0] / lbc, bc[1] / lbc, bc[2] / lbc };
            double angle = Math.Acos( uba[0] * ubc[0] + uba[1] * ubc[1] + uba[2] * ubc[2] );
            double angleInDegrees = DrawingMath.RadToDeg( angle );
            return angle;
        }

        #endregion Methods

        #region Construction, etc.

        public MeasAngleAnnotation() : base() { }

        public MeasAngleAnnotation( Point pt ) : base( pt ) { }

        /// <summary>
        /// Copies the base measurement state and the ShowAcute choice.
        /// </summary>
        public MeasAngleAnnotation( MeasAngleAnnotation src ) : base( (MeasurementAnnotation) src ) { this._showAcute = src._showAcute; }

        public override Annotation Replicate()
        {
            return new MeasAngleAnnotation( this );
        }

        #endregion Construction, etc.

        #region Import / Export

        protected override void CoreToXml( XmlTextWriter xw )
        {
            base.CoreToXml( xw );
            xw.WriteElementString( "showAcute", this._showAcute.ToString() );
        }

        protected override void CoreFromXml( XmlTextReader xr, CultureInfo ci )
        {
            base.CoreFromXml( xr, ci );
            // ReadElementString requires the current element to be showAcute, so it must follow
            // the base elements in the order CoreToXml writes them.
            this._showAcute = bool.Parse( xr.ReadElementString( "showAcute" ) );
        }

        #endregion Import / Export
    }
}
