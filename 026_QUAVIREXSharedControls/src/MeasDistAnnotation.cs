/*
 * Measures the real distance between two selected image points and shows it in the user's
 * preferred length unit. CalculateValue tries AltDistanceCalc first and then the angle-based pair
 * AngleBetweenPoints and ThirdSide. It stores the length in _valRaw in millimetres whatever unit
 * it was computed in. UpdateDisplayValue converts that into _valDisp, and it re-reads the unit
 * system and unit from the shared preferences whenever the system has changed. The DisplayUnit
 * setter can also write the chosen unit back to the preferences, and the unit is saved to XML
 * after the base elements.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Globalization;
using QUAVIREX.Common;
using QUAVIREX.Common.UI.Controls;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Measures the real distance between two selected image points.  The distance is
    /// calculated from the image location of each point, the distance of each point
    /// (or the container's default distance) and the pixel scaling of the image.
    /// If that calculation is not possible, the angle between the points is used with
    /// the law of cosines.
    /// 
    /// NOTE: does not track the image file version used to create the annotation
    /// </summary>
    public class MeasDistAnnotation : MeasurementAnnotation
    {
        #region Data

        /// <summary>
        /// Null until set by a constructor, the DisplayUnitSystem setter, UpdateDisplayValue, XML
        /// loading or the DisplayUnit getter.
        /// </summary>
        protected AmpDisplayUnit? _dispUnit;

        #endregion Data

        #region Properties

        public AmpDisplayUnit DisplayUnit
        {
            get
            {
                // Lazily taken from the preference for the current unit system, so an annotation
                // built with the parameterless constructor gets a unit on first read.
                if ( !this._dispUnit.HasValue )
                {
                    if ( this._dispUnitSystem == enUnitSystem.Imperial )
                        this._dispUnit = Annotation._preferences.MeasAnnotDistUnitImperial;
                    else
                        this._dispUnit = Annotation._preferences.MeasAnnotDistUnitMetric;
                }
                return this._dispUnit.Value;
            }
            set
            {
                // Compared as a nullable, so assigning to a still-null field counts as a change. A
                // change rebuilds the text, notifies the container and, with TrackDefaults, stores
                // the unit as the preference for the current system.
                if ( this._dispUnit != value )
                {
                    this._dispUnit = value;
                    this.UpdateDisplayValue();
                    this._container.ProcessExternalAnnotationChange();
                    if ( Annotation._preferences.TrackDefaults && this._dispUnit.HasValue )
                    {
                        if ( this._dispUnitSystem == enUnitSystem.Imperial )
                            Annotation._preferences.MeasAnnotDistUnitImperial = this._dispUnit.Value;
                        else
                            Annotation._preferences.MeasAnnotDistUnitMetric = this._dispUnit.Value;
                    }
                }
            }
        }

        public override enUnitSystem DisplayUnitSystem
        {
            get
            {
                return this._dispUnitSystem;
            }
            set
            {
                if ( this._dispUnitSystem != value )
                {
                    // Changing the system discards the chosen unit and takes that system's
                    // preferred unit before the text is rebuilt.
                    this._dispUnitSystem = value;
                    if ( this._dispUnitSystem == enUnitSystem.Imperial )
                        this._dispUnit = Annotation._preferences.MeasAnnotDistUnitImperial;
                    else
                        this._dispUnit = Annotation._preferences.MeasAnnotDistUnitMetric;
                    this.UpdateDisplayValue();
                    this._container.ProcessExternalAnnotationChange();
                }
            }
        }

        public override string BaseName
        {
            get { return Properties.Resources.AnnotationSafeName_MeasDist; }
        }
        public override int MinPoints
        {
            get { return 2; }
        }
        public override int MaxPoints
        {
            get { return 2; }
        }
        public override string ValueDisplay
        {
            get
            {
                // A zero raw value is treated as not yet calculated, so a zero-length result is
                // recalculated on every read. Otherwise only a change of unit system in the
                // preferences causes a reformat.
                if ( _valRaw == 0  )
                {
                    CalculateValue();
                }
                else if ( this._dispUnitSystem != Annotation._preferences.SharedSettings.UnitSystem )
                {
                    this.UpdateDisplayValue();
                }
                return _valDisp;
            }
        }

        #endregion Properties

        #region Methods

        public override void CalculateValue()
        {
            // Both end points are needed; with fewer, the previous text is kept.
            if ( _numPts < this.MinPoints )
                return;
            // point positions needed for line lengths, but line lengths not needed for point positions:
            if ( this.PointsImage == null )
            {
                this._container.PositionAnnotation( this );
                if ( this.PointsImage == null ) // zero-length line will get here 
                    return;
            } else if ( this.AutoDisplayPosition )
                this.AdjustDisplayPosition();
            PointF pt1 = this.PointsImage[0];
            PointF pt2 = this.PointsImage[1];
            // A missing per-point distance falls back to the container's default distance.
            DistanceInfo d1 = this.PointDistances[0] != null ? this.PointDistances[0] : this._container.DefaultDistanceInfo;
            DistanceInfo d2 = this.PointDistances[1] != null ? this.PointDistances[1] : this._container.DefaultDistanceInfo;
            // AltDistanceCalc is null when pixel scaling is unavailable or the two distance units
            // differ.
            float? distance = this.AltDistanceCalc( pt1, pt2, d1, d2 );
            if ( distance == null )
            {
                double a = this.AngleBetweenPoints( pt1, pt2 );
                double aDegs = DrawingMath.RadToDeg( a );
                // A NaN angle or a null from ThirdSide leaves distance null, which the next check
                // shows as unknown.
                distance = double.IsNaN( a ) ? null : this.ThirdSide( a, d1, d2 );
            }
            if ( distance == null )
            {
                this._valDisp = "??.??";
                return;
            }
            // Both methods return a length in d1's unit, so that unit is the source for the
            // conversion to millimetres stored in _valRaw.
            AmpDisplayUnit dispUnit = d1.DistanceUnit == enDistanceUnits.Feet ? AmpDisplayUnit.Feet : AmpDisplayUnit.Meters;
            this._valRaw = Helpers.ConvertValue( dispUnit, distance.Value, AmpDisplayUnit.Millimeters );
            this.UpdateDisplayValue();
        }
        // pt1/pt2 are measured locations (with respect to image center) of end-points
        // returns null if the distances are measured two different ways (feet and meters)
        private float? AltDistanceCalc( PointF p1, PointF p2, DistanceInfo d1, DistanceInfo d2 )
        {
            double width, height;
            if ( !this._container.GetPixelScalingInfo( out width, out height ) )
                return null;
            if ( d1.DistanceUnit != d2.DistanceUnit )
                return null;
            // Both depths use the same conversion factors as the rest of this class, so h1 and h2
            // share one unit; the divisor at the end converts the result back to d1's unit.
            double h1 = d1.DistanceUnit == enDistanceUnits.Feet ? d1.Distance * 12000d : d1.Distance * 39370.07874015748;
            double h2 = d2.DistanceUnit == enDistanceUnits.Feet ? d2.Distance * 12000d : d2.Distance * 39370.07874015748;
            // Lateral length covered by one pixel at each point's depth.
            double radialInchesPerPixel1 = h1 * (width / 1000) / height;
            double radialInchesPerPixel2 = h2 * (width / 1000) / height;
            // X and Y differences are handled separately. For each, the two end points are placed
            // half the scaled difference either side of the axis at their own depths, and the
            // segment between them is measured.
            double dx = Math.Abs( p1.X - p2.X );
            double dy = Math.Abs( p1.Y - p2.Y );
            double dx1 = radialInchesPerPixel1 * dx;
            double dx2 = radialInchesPerPixel2 * dx;
            double dy1 = radialInchesPerPixel1 * dy;
            double dy2 = radialInchesPerPixel2 * dy;
            double x1 = -dx1 / 2;
            double y1 = h1;
            double x2 = dx2 / 2;
            double y2 = h2;
            double a = Math.Sqrt( ( x2 - x1 )*( x2 - x1 ) + ( y2 - y1 )*( y2 - y1 ) );
            // +dy/-dy not a problem, second calc same regardless of sign of dy
            double x3 = -dy1 / 2;
            double y3 = h1;
            double x4 = dy2 / 2;
            double y4 = h2;
            double b = Math.Sqrt( ( x4 - x3 ) * ( x4 - x3 ) + ( y4 - y3 ) * ( y4 - y3 ) );
            // The X and Y segment lengths are combined as the sides of a right angle. Example with
            // equal depths and per-pixel length r: a = dx·r and b = dy·r, so with dx = 3, dy = 4
            // and r = 2 the hypotenuse is 10.
            double hyp = Math.Sqrt( a*a + b*b );
            return (float) ((d1.DistanceUnit == enDistanceUnits.Feet ) ? hyp / 12000d : hyp / 39370.07874015748);
        }

        /// <summary>
        /// Angle subtended by the two points, using only the container's default distance. The
        /// pixel separation is scaled to a lateral length at that depth, and Math.Atan2 of length
        /// over depth gives radians.
        /// </summary>
        private double AngleBetweenPoints( PointF p1, PointF p2 )
        {
            double width, height;
            // Returns NaN when scaling is unavailable, so CalculateValue shows the value as
            // unknown.
            if ( !this._container.GetPixelScalingInfo( out width, out height ) )
                return double.NaN;
            DistanceInfo dist = this._container.DefaultDistanceInfo;
            double distInSecSecMsec = dist.DistanceUnit == enDistanceUnits.Feet ? dist.Distance * 12000d : dist.Distance * 39370.07874015748;
            double dx = DrawingMath.Distance( p1, p2 );
            double radialInchesPerPixel = distInSecSecMsec * (width / 1000) / height; // x and y direction are the same
            double radians = Math.Atan2( dx * radialInchesPerPixel, distInSecSecMsec);
            double degs = DrawingMath.RadToDeg( radians );
            return radians;
        }

        //c=sqrt(a^2+b^2-2*a*b*cos(gamma))
        // returns null unless the units of both DistanceInfos are equal
        private float? ThirdSide( double angle, DistanceInfo di1, DistanceInfo di2 )
        {
            // The law of cosines is applied to the raw Distance values without unit conversion, so
            // the result is in their common unit. Example: both 10 and an angle of 60 degrees
            // (cosine 0.5) give the square root of 100 + 100 − 100, which is 10.
            if ( di1.DistanceUnit != di2.DistanceUnit )
                return null;
            double distInSecSecMsec1 = di1.Distance;
            double distInSecSecMsec2 = di2.Distance;
            float dist = (float) Math.Sqrt( distInSecSecMsec1 * distInSecSecMsec1 + distInSecSecMsec2 * distInSecSecMsec2 - 2.0 * distInSecSecMsec1 * distInSecSecMsec2 * Math.Cos( angle ) );
            return dist;
        }

        public void UpdateDisplayValue()
        {
            if ( this._dispUnitSystem != Annotation._preferences.SharedSettings.UnitSystem ) // display units are not fixed per annotation -- change units when user does / when prefs are being followed
            {
                this._dispUnitSystem = Annotation._preferences.SharedSettings.UnitSystem;
                if ( this._dispUnitSystem == enUnitSystem.Imperial )
                    this._dispUnit = Annotation._preferences.MeasAnnotDistUnitImperial;
                else
                    this._dispUnit = Annotation._preferences.MeasAnnotDistUnitMetric;
            }
            // An Unspecified unit, such as after loading XML without dispUnit, is left to
            // Helpers.SelectAmplitudeUnit to pick from the unit system and the raw value.
            AmpDisplayUnit dispUnit = this.DisplayUnit;
            if ( dispUnit == AmpDisplayUnit.Unspecified )
                dispUnit = Helpers.SelectAmplitudeUnit( this._dispUnitSystem, enAmplitudeUnits.Mils, this._valRaw, this._valRaw );
            // _valRaw is held in millimetres, so it is converted from there into the chosen unit
            // and shown with two decimals and the unit's text.
            float displayNumber = Helpers.ConvertValue( AmpDisplayUnit.Millimeters, this._valRaw, dispUnit );
            this._valDisp = displayNumber.ToString( "f2" ) +
                " " + Helpers.AmplUnitString( dispUnit );
        }
        #endregion Methods

        #region Construction, etc.

        /// <summary>
        /// Leaves _dispUnit null; DisplayUnit fills it on first read.
        /// </summary>
        public MeasDistAnnotation() : base() { }

        public MeasDistAnnotation( Point pt ) : base( pt )
        {
            // Starts with the shared unit system and that system's preferred unit.
            this._dispUnitSystem = Annotation._preferences.SharedSettings.UnitSystem;
            if ( this._dispUnitSystem == enUnitSystem.Imperial )
                this._dispUnit = Annotation._preferences.MeasAnnotDistUnitImperial;
            else
                this._dispUnit = Annotation._preferences.MeasAnnotDistUnitMetric;
        }
        // copy from (of same type only)     
        public MeasDistAnnotation( MeasDistAnnotation src ) : base( (MeasurementAnnotation) src ) 
        { 
            this._dispUnit = src._dispUnit;
        }
        // same as copyfrom base method, but returns Annotation instead of changing self
        public override Annotation Replicate()
        {
            return new MeasDistAnnotation( this );
        }
        #endregion Construction, etc.

        #region Import / Export

        protected override void CoreToXml( XmlTextWriter xw )
        {
            base.CoreToXml( xw );
            // _dispUnit must have a value here, or .Value throws; it is written as the enum's
            // integer value.
            xw.WriteElementString( "dispUnit", ( (int) this._dispUnit.Value ).ToString() );
        }

        protected override void CoreFromXml( XmlTextReader xr, CultureInfo ci )
        {
            base.CoreFromXml( xr, ci );
            // The dispUnit element is optional when reading; without it the unit becomes
            // Unspecified and UpdateDisplayValue chooses one.
            if ( xr.Name == "dispUnit" )
                this._dispUnit = (AmpDisplayUnit) int.Parse( xr.ReadElementString( "dispUnit" ) );
            else
                this._dispUnit = AmpDisplayUnit.Unspecified;
        }
        #endregion Import / Export
    }
}
