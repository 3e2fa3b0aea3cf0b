using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QUAVIREX.Common
{
    // This class contains a bunch of static methods and utility classes that are widely used
    //   within the DATPAC objects, but aren't directly related to the objects themselves
    public static class Helpers
    {
        /// <summary>
        /// Conversion factor from feet to meters (1 ft = 0.3048 m).
        /// </summary>
        public const double CFT2M = 0.3048;

        /// <summary>
        /// Conversion factor from meters to feet, the inverse of CFT2M.
        /// </summary>
        public const double CM2FT = 1.0 / CFT2M;

        /// <summary>
        /// Maps an orientation to its clockwise angle in degrees. Any value other than the three
        /// rotations, including unknown enum values, gives 0.
        /// </summary>
        public static int FrameOrientationToAngle( enFrameOrientation frameOrientation )
        {
            if( frameOrientation == enFrameOrientation.Rotate_90 )
            {
                return 90;
            }
            else if( frameOrientation == enFrameOrientation.Rotate_270 )
            {
                return 270;
            }
            else if( frameOrientation == enFrameOrientation.Rotate_180 )
            {
                return 180;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Only the exact values 0, 90, 180 and 270 are accepted. Callers must wrap sums into
        /// 0..359 first, which AddFrameOrientations does.
        /// </summary>
        public static enFrameOrientation AngleToFrameOrientation( int angle )
        {
            if( angle == 0 )
            {
                return enFrameOrientation.Standard;
            }
            else if( angle == 90 )
            {
                return enFrameOrientation.Rotate_90;
            }
            else if( angle == 180 )
            {
                return enFrameOrientation.Rotate_180;
            }
            else if( angle == 270 )
            {
                return enFrameOrientation.Rotate_270;
            }
            else
            {
                throw new ArgumentException( "Helpers.AngleToFrameOrientation - Invalid angle specified" );
            }

        }

        // Given the current frame orientation, and the target orientation we want, compute what orientation operation is needed
        public static enFrameOrientation NeededOrientation( enFrameOrientation curOrient, enFrameOrientation tgtOrient )
        {
            // Each result is the extra rotation that turns curOrient into tgtOrient, i.e. (tgt -
            // cur) mod 360. For example, from Rotate_90 to Standard gives (0 - 90 + 360) = 270, so
            // Rotate_270.
            switch( curOrient )
            {
                // A Standard frame needs exactly the target rotation.
                case enFrameOrientation.Standard:
                    return tgtOrient;

                case enFrameOrientation.Rotate_90:
                    switch( tgtOrient )
                    {
                        case enFrameOrientation.Standard:
                            return enFrameOrientation.Rotate_270;
                        case enFrameOrientation.Rotate_90:
                            return enFrameOrientation.Standard;
                        case enFrameOrientation.Rotate_180:
                            return enFrameOrientation.Rotate_90;
                        case enFrameOrientation.Rotate_270:
                            return enFrameOrientation.Rotate_180;
                        default:
                            // The message text names a different method than this one; the thrown
                            // type is a plain Exception, not ArgumentException.
                            throw new Exception( "Helpers.EffectiveOrientation - invalid tgtOrient" );
                    }

                case enFrameOrientation.Rotate_180:
                    switch( tgtOrient )
                    {
                        case enFrameOrientation.Standard:
                            return enFrameOrientation.Rotate_180;
                        case enFrameOrientation.Rotate_90:
                            return enFrameOrientation.Rotate_270;
                        case enFrameOrientation.Rotate_180:
                            return enFrameOrientation.Standard;
                        case enFrameOrientation.Rotate_270:
                            return enFrameOrientation.Rotate_90;
                        default:
                            throw new Exception( "Helpers.EffectiveOrientation - invalid tgtOrient" );
                    }

                case enFrameOrientation.Rotate_270:
                    switch( tgtOrient )
                    {
                        case enFrameOrientation.Standard:
                            return enFrameOrientation.Rotate_90;
                        case enFrameOrientation.Rotate_90:
                            return enFrameOrientation.Rotate_180;
                        case enFrameOrientation.Rotate_180:
                            return enFrameOrientation.Rotate_270;
                        case enFrameOrientation.Rotate_270:
                            return enFrameOrientation.Standard;
                        default:
                            throw new Exception( "Helpers.EffectiveOrientation - invalid tgtOrient" );
                    }

                default:
                    throw new Exception( "Helpers.EffectiveOrientation - invalid curOrient" );

            }
        }

        // Add two enFrameOrientation values together to get a single value combining the effect of the two
        public static enFrameOrientation AddFrameOrientations( enFrameOrientation frameOrientation1, enFrameOrientation frameOrientation2 )
        {
            // Both inputs lie in 0..270, so the sum lies in 0..540. A single subtraction of 360 is
            // enough to bring it into range; for example, 270 + 180 = 450 becomes 90.
            int angle = FrameOrientationToAngle( frameOrientation1 ) + FrameOrientationToAngle( frameOrientation2 );
            if( angle >= 360 )
            {
                angle -= 360;
            }
            // The sum can never be negative here, so this branch only matters if
            // FrameOrientationToAngle ever returns negative angles.
            if( angle < 0 )
            {
                angle += 360;
            }
            return AngleToFrameOrientation( angle );
        }

        /// <summary>
        /// Only pure rotations are produced. Unknown orientations fall back to no rotation, as in
        /// FrameOrientationToAngle.
        /// </summary>
        public static RotateFlipType FrameOrientationToRotateFlip( enFrameOrientation frameOrientation )
        {
            if( frameOrientation == enFrameOrientation.Rotate_90 )
            {
                return RotateFlipType.Rotate90FlipNone;
            }
            else if( frameOrientation == enFrameOrientation.Rotate_270 )
            {
                return RotateFlipType.Rotate270FlipNone;
            }
            else if( frameOrientation == enFrameOrientation.Rotate_180 )
            {
                return RotateFlipType.Rotate180FlipNone;
            }
            else
            {
                return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Any flip type, or a rotation combined with a flip, maps to Standard, so the flip is
        /// silently lost.
        /// </summary>
        public static enFrameOrientation RotateFlipToFrameOrientation( RotateFlipType flipType )
        {
            if( flipType == RotateFlipType.Rotate90FlipNone )
            {
                return enFrameOrientation.Rotate_90;
            }
            else if( flipType == RotateFlipType.Rotate270FlipNone )
            {
                return enFrameOrientation.Rotate_270;
            }
            else if( flipType == RotateFlipType.Rotate180FlipNone )
            {
                return enFrameOrientation.Rotate_180;
            }
            else
            {
                return enFrameOrientation.Standard;
            }
        }

        /// <summary>
        /// Maps a pixel in the unrotated image (size imgSize) to the rotated image, using the same
        /// clockwise rotations as RotateFlipType. UnrotatedPoint is its inverse, except for the
        /// final clamping.
        /// </summary>
        public static PointF RotatedPoint( PointF p, RotateFlipType rotateMode, SizeF imgSize )
        {
            SizeF rotImgSize = imgSize;
            if( rotateMode == RotateFlipType.Rotate90FlipNone || rotateMode == RotateFlipType.Rotate270FlipNone )
            {
                rotImgSize = new SizeF( imgSize.Height, imgSize.Width );  // These modes swap the X and Y sizes
            }                                                             //   of the source image because of the rotation

            // First, for convenience, compute the point in a coordinate space with (0,0) at the center
            float unrotX = p.X - imgSize.Width / 2;
            float unrotY = p.Y - imgSize.Height / 2;

            float finalX, finalY;
            if( rotateMode == RotateFlipType.RotateNoneFlipNone )
            {
                finalX = unrotX;
                finalY = unrotY;
            }
            else if( rotateMode == RotateFlipType.Rotate90FlipNone )
            {
                // A clockwise quarter turn in screen coordinates (y down) maps (x,y) to (-y,x).
                finalX = -unrotY;
                finalY = unrotX;
            }
            else if( rotateMode == RotateFlipType.Rotate180FlipNone )
            {
                finalX = -unrotX;
                finalY = -unrotY;
            }
            else if( rotateMode == RotateFlipType.Rotate270FlipNone )
            {
                // The counter-clockwise quarter turn maps (x,y) to (y,-x), the inverse of the 90
                // degree case.
                finalX = unrotY;
                finalY = -unrotX;
            }
            else
            {
                // Flip modes are rejected here, although FrameOrientationToRotateFlip never
                // produces them.
                throw new Exception( "Helpers.RotatedPoint - unrecognized rotateMode" );
            }

            // Restore the (0,0) point some place that makes sense in the rotated image
            finalX += rotImgSize.Width / 2;
            finalY += rotImgSize.Height / 2;

            // Constrain to valid coordinates in our rotated rectangle
            if( finalX < 0 )
            {
                finalX = 0;
            }
            if( finalX > rotImgSize.Width - 1 )
            {
                finalX = rotImgSize.Width - 1;
            }

            if( finalY < 0 )
            {
                finalY = 0;
            }
            if( finalY > rotImgSize.Height - 1 )
            {
                finalY = rotImgSize.Height - 1;
            }

            return new PointF( finalX, finalY );
        }

        /// <summary>
        /// The inverse of RotatedPoint. p is in the rotated image, and imgSize is still the
        /// unrotated size, so the two size roles are swapped compared with RotatedPoint.
        /// </summary>
        public static PointF UnrotatedPoint( PointF p, RotateFlipType rotateMode, SizeF imgSize )
        {
            SizeF rotImgSize = imgSize;
            if( rotateMode == RotateFlipType.Rotate90FlipNone || rotateMode == RotateFlipType.Rotate270FlipNone )
            {
                rotImgSize = new SizeF( imgSize.Height, imgSize.Width );  // These modes swap the X and Y sizes
            }                                                             //   of the source image because of the rotation

            // First, for convenience, compute the point in a coordinate space with (0,0) at the center
            float rotX = p.X - rotImgSize.Width / 2;
            float rotY = p.Y - rotImgSize.Height / 2;

            float finalX, finalY;
            if( rotateMode == RotateFlipType.RotateNoneFlipNone )
            {
                finalX = rotX;
                finalY = rotY;
            }
            else if( rotateMode == RotateFlipType.Rotate90FlipNone )
            {
                // This undoes the 90 degree mapping (x,y) to (-y,x). For example, the rotated
                // offset (240,-320) gives back (-320,-240).
                finalX = rotY;
                finalY = -rotX;
            }
            else if( rotateMode == RotateFlipType.Rotate180FlipNone )
            {
                finalX = -rotX;
                finalY = -rotY;
            }
            else if( rotateMode == RotateFlipType.Rotate270FlipNone )
            {
                // This undoes the 270 degree mapping (x,y) to (y,-x).
                finalX = -rotY;
                finalY = rotX;
            }
            else
            {
                throw new Exception( "Helpers.UnrotatedPoint - unrecognized rotateMode" );
            }

            // Finally translate back to (0,0) being the upper-left corner of the unrotated image
            finalX += imgSize.Width / 2f;
            finalY += imgSize.Height / 2f;

            // Constrain to valid coordinates in the unrotated rectangle
            if( finalX < 0 )
            {
                finalX = 0;
            }
            if( finalX > imgSize.Width - 1 )
            {
                finalX = imgSize.Width - 1;
            }

            if( finalY < 0 )
            {
                finalY = 0;
            }
            if( finalY > imgSize.Height - 1 )
            {
                finalY = imgSize.Height - 1;
            }

            return new PointF( finalX, finalY );
        }

        // Takes a rectangle specified on the original image (r) and computes the corresponding rectangle in
        //   the rotated image specified by rotateMode.  imgSize is the size of the unrotated image.  This is
        //   useful, for instance, for drawing ROI boxes that correctly overlay on top of a rotated image
        public static RectangleF RotatedRectangle( RectangleF r, RotateFlipType rotateMode, SizeF imgSize )
        {
            // Only the centre is mapped through the point rotation, then the rectangle is rebuilt
            // around it. Because the centre is clamped, a box that reaches the image edge can
            // shift by up to one pixel.
            PointF newCenter = RotatedPoint( new PointF( r.X + r.Width / 2, r.Y + r.Height / 2 ), rotateMode, imgSize );
            float newWidth, newHeight;
            switch( rotateMode )
            {
                case RotateFlipType.RotateNoneFlipNone:
                case RotateFlipType.Rotate180FlipNone:
                    newWidth = r.Width;
                    newHeight = r.Height;
                    break;
                // Quarter turns swap width and height, so a 100x20 box becomes 20x100.
                case RotateFlipType.Rotate90FlipNone:
                case RotateFlipType.Rotate270FlipNone:
                    newWidth = r.Height;
                    newHeight = r.Width;
                    break;
                default:
                    throw new Exception( "Helpers.RotatedRectangle - unrecognized rotateMode" );
            }

            SizeF sz = new SizeF( newWidth, newHeight );
            return new RectangleF( new PointF( newCenter.X - newWidth / 2, newCenter.Y - newHeight / 2 ), sz );
        }

        // Takes a rectangle specified on the rotated image (r) and computes the corresponding rectangle in
        //   the unrotated image specified by rotateMode.  imgSize is the size of the unrotated image.  This is
        //   useful, for instance, for using the mouse to draw ROI boxes on rotated images
        public static RectangleF UnrotatedRectangle( RectangleF r, RotateFlipType rotateMode, SizeF imgSize )
        {
            // The same centre-based rebuild as RotatedRectangle, in the reverse direction. r is
            // given in rotated-image coordinates.
            PointF newCenter = UnrotatedPoint( new PointF( r.X + r.Width / 2, r.Y + r.Height / 2 ), rotateMode, imgSize );
            float newWidth, newHeight;
            switch( rotateMode )
            {
                case RotateFlipType.RotateNoneFlipNone:
                case RotateFlipType.Rotate180FlipNone:
                    newWidth = r.Width;
                    newHeight = r.Height;
                    break;
                case RotateFlipType.Rotate90FlipNone:
                case RotateFlipType.Rotate270FlipNone:
                    newWidth = r.Height;
                    newHeight = r.Width;
                    break;
                default:
                    throw new Exception( "Helpers.UnrotatedRectangle - unrecognized rotateMode" );
            }

            SizeF sz = new SizeF( newWidth, newHeight );
            return new RectangleF( new PointF( newCenter.X - newWidth / 2, newCenter.Y - newHeight / 2 ), sz );
        }

        // Get the overall unit category of the specified AmpDisplayUnit
        public static enAmplitudeUnits AmpDisplayUnitCategory( AmpDisplayUnit ampUnit )
        {
            // None and any unknown unit count as Other. NormalizeUnits relies on this to reject
            // mixed categories.
            switch( ampUnit )
            {
                case AmpDisplayUnit.None:
                    return enAmplitudeUnits.Other;
                case AmpDisplayUnit.Mils:
                case AmpDisplayUnit.Inches:
                case AmpDisplayUnit.Feet:
                case AmpDisplayUnit.Microns:
                case AmpDisplayUnit.Millimeters:
                case AmpDisplayUnit.Centimeters:
                case AmpDisplayUnit.Meters:
                    return enAmplitudeUnits.Displacement;
                case AmpDisplayUnit.InchesPerSec:
                case AmpDisplayUnit.MillimetersPerSec:
                    return enAmplitudeUnits.Velocity;
                case AmpDisplayUnit.Gs:
                    return enAmplitudeUnits.Acceleration;
                default:
                    return enAmplitudeUnits.Other;
            }
        }

        // Get the unit system (US or Metric) of the specified AmpDisplayUnit
        public static enUnitSystem? AmpDisplayUnitSystem( AmpDisplayUnit ampUnit )
        {
            // A null result means there is no system. Callers treat null as incompatible, so None
            // can never be normalised.
            switch( ampUnit )
            {
                case AmpDisplayUnit.None:
                    return null;
                case AmpDisplayUnit.Mils:
                case AmpDisplayUnit.Inches:
                case AmpDisplayUnit.Feet:
                case AmpDisplayUnit.InchesPerSec:
                // Gs is grouped with Imperial, so an acceleration data set can never share a
                // system with metric units.
                case AmpDisplayUnit.Gs:
                    return enUnitSystem.Imperial;
                case AmpDisplayUnit.Microns:
                case AmpDisplayUnit.Millimeters:
                case AmpDisplayUnit.Centimeters:
                case AmpDisplayUnit.Meters:
                case AmpDisplayUnit.MillimetersPerSec:
                    return enUnitSystem.Metric;
                default:
                    return null;
            }
        }
        /// <summary>
        /// This is the multiplier from the unit into its category's raw unit: mils for
        /// displacement, in/sec for velocity, Gs for acceleration. For example, 1 mm gives 39.37
        /// mils. Unknown units give 0, which zeroes any converted data.
        /// </summary>
        public static double FactorToRaw( AmpDisplayUnit unit )
        {
            switch( unit )
            {
                case AmpDisplayUnit.Mils: return 1;
                case AmpDisplayUnit.Inches: return 1000;
                case AmpDisplayUnit.Feet: return 12000;
                // 1 micron is 1/25.4 of a mil, because 1 mil is 25.4 microns.
                case AmpDisplayUnit.Microns: return 0.03937007874015748;    // 1 / 25.4
                case AmpDisplayUnit.Millimeters: return 39.37007874015748;  // 1 * 39.37
                case AmpDisplayUnit.Centimeters: return 393.70078740157476; // 10 * 39.37
                case AmpDisplayUnit.Meters: return 39370.07874015748;       // 1000 * 39.37
                case AmpDisplayUnit.InchesPerSec: return 1;
                // Velocity raw is in/sec, so 1 mm/sec is 1/25.4 in/sec.
                case AmpDisplayUnit.MillimetersPerSec: return 0.03937007874015748;
                case AmpDisplayUnit.Gs: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// This is the multiplier from the raw unit into the unit, the reciprocal of FactorToRaw.
        /// For example, 1 mil gives 0.0254 mm.
        /// </summary>
        public static double FactorFromRaw( AmpDisplayUnit unit )
        {
            switch( unit )
            {
                case AmpDisplayUnit.Mils: return 1;
                case AmpDisplayUnit.Inches: return 0.001;
                case AmpDisplayUnit.Feet: return 8.3333333333333333e-5;
                case AmpDisplayUnit.Microns: return 25.4;
                case AmpDisplayUnit.Millimeters: return 0.0254;
                case AmpDisplayUnit.Centimeters: return 0.00254;
                case AmpDisplayUnit.Meters: return 0.0000254;
                case AmpDisplayUnit.InchesPerSec: return 1;
                case AmpDisplayUnit.MillimetersPerSec: return 25.4;
                case AmpDisplayUnit.Gs: return 1;
                default: return 0;
            }
        }

        // Given a set of amplitude valus (vals) in a certain unit (fromUnit), convert the entire
        //   array to the desired unit (toUnit)
        public static void ConvertValueArray( AmpDisplayUnit fromUnit, double[] vals, AmpDisplayUnit toUnit )
        {
            // Converting goes through the raw unit. For example, Millimeters to Microns is 39.37 *
            // 25.4 = 1000. Mixing categories, such as mils to mm/sec, still yields a number, so
            // callers must check categories first.
            double factor = FactorToRaw( fromUnit ) * FactorFromRaw( toUnit );

            // The array is changed in place, so every holder of the same array sees the new unit.
            for( int i = 0; i < vals.Length; i++ )
            {
                vals[i] = vals[i] * factor;
            }
        }

        public static void ConvertValueArray( AmpDisplayUnit fromUnit, float[] vals, AmpDisplayUnit toUnit )
        {
            // The factor is computed in double and rounded to float once, so all elements use the
            // same factor.
            float factor = (float)( FactorToRaw( fromUnit ) * FactorFromRaw( toUnit ) );

            for( int i = 0; i < vals.Length; i++ )
            {
                vals[i] = vals[i] * factor;
            }
        }

        public static double ConvertValue( AmpDisplayUnit fromUnit, double val, AmpDisplayUnit toUnit )
        {
            double factor = FactorToRaw( fromUnit ) * FactorFromRaw( toUnit );
            // The assignment to val only changes the local copy; only the returned value matters.
            return val = val * factor;
        }

        public static float ConvertValue( AmpDisplayUnit fromUnit, float val, AmpDisplayUnit toUnit )
        {
            float factor = (float)( FactorToRaw( fromUnit ) * FactorFromRaw( toUnit ) );
            return val = val * factor;
        }

        // See if the two specified sets of values are in the same DISPLAY unit, and also same unit category/system.  If they aren't,
        //   bring them to the same unit by using the more refined of the two units
        //   Return the normalized unit (mils, in, in/sec, etc)
        //   As a side effect, convert the unit of the "lesser" unit, and convert the vals to the new unit to match the new units
        public static AmpDisplayUnit NormalizeUnits( AmpDisplayUnit au1, double[] vals1, AmpDisplayUnit au2, double[] vals2 )
        {
            // If the units are the same, just return the unit
            if( au1 == au2 )
            {
                // Equal units return before any null check, so null arrays are fine in this case.
                return au1;
            }

            // If one of the arrays is null, just return the other unit
            if( vals1 == null )
            {
                // If one array is null, the other array is left unconverted and its own unit is
                // returned.
                return au2;
            }
            if( vals2 == null )
            {
                return au1;
            }

            // If the units are of a different category, there's nothing we can do
            if( AmpDisplayUnitCategory( au1 ) != AmpDisplayUnitCategory( au2 ) )
            {
                // A None result means no common unit, and neither array has been touched.
                return AmpDisplayUnit.None;
            }

            // If the units are in a different unit system (US vs Metric), there's nothing you can do
            if( AmpDisplayUnitSystem( au1 ) == null || AmpDisplayUnitSystem( au2 ) == null || AmpDisplayUnitSystem( au1 ) != AmpDisplayUnitSystem( au2 ) )
            {
                return AmpDisplayUnit.None;
            }

            // Get the more refined of the input units (units that come later in the enum are more refined)
            AmpDisplayUnit newUnit = (AmpDisplayUnit)Math.Max( (int)au1, (int)au2 );

            // Update the unit of the input values
            if( au1 != newUnit )
            {
                ConvertValueArray( au1, vals1, newUnit );
            }
            if( au2 != newUnit )
            {
                ConvertValueArray( au2, vals2, newUnit );
            }

            return newUnit;
        }

        // Normalize the units for the listAu list of units (as above).  The values in listVals are converted in place
        public static AmpDisplayUnit NormalizeUnits( List<AmpDisplayUnit> listAu, List<double[]> listVals )
        {
            // Throws if listAu is empty because of listAu[0]. listVals must be at least as long as
            // listAu, with matching indexes.
            if( listAu.All( a => a == listAu[0] ) )  // Everything's in the same unit to start with
            {
                return listAu[0];
            }
            else if( !listAu.All( a=> AmpDisplayUnitSystem( a ) == AmpDisplayUnitSystem( listAu[0] ) &&
                AmpDisplayUnitCategory( a ) == AmpDisplayUnitCategory( listAu[0] ) ) )  // Units aren't in the same system or category
            {
                return AmpDisplayUnit.None;
            }

            // The highest enum value is the finest unit, as in the overload above.
            AmpDisplayUnit newUnit = listAu.OrderByDescending( a => (int)a ).ToList()[0];  // Most refined unit in the list

            // Change the units of each entry of the list to be the same as the most refined
            for( int i = 0; i < listAu.Count; i++ )
            {
                if( listAu[i] != newUnit )
                {
                    ConvertValueArray( listAu[i], listVals[i], newUnit );
                }
            }

            return newUnit;
        }

        // Normalize the display units of a set of scaled dataset values (displacement/velocity/acceleration)
        // Takes all of the units of the (ScaledDataSetF) data sets, and changes them to all have the same
        //   display unit as the most refined among existing data sets
        // If extAu is not AmpDisplayUnit.None, and it is valid, it will be used to find the most refined unit
        //   instead of only using the native units of the existing data sets
        public static AmpDisplayUnit NormalizeUnits( ScaledDataSet[] dataSets, AmpDisplayUnit extAu = AmpDisplayUnit.None )
        {
            // Throws on a null array. An empty array gives None.
            if( dataSets.Length == 0 )
            {
                return AmpDisplayUnit.None;
            }

            // Find the first ScaledDataSetF
            ScaledDataSetF scaled = null;
            // If no element is a ScaledDataSetF, scaled stays null and the next statement throws
            // NullReferenceException.
            for( int i = 0; i < dataSets.Length; i++ )
            {
                scaled = dataSets[i] as ScaledDataSetF;
                if( scaled != null )
                {
                    break;
                }
            }

            // extAu is used only when it is in the same category as the first data set. It also
            // counts toward minUnit and maxUnit, so it can become the result even if no data set
            // uses it.
            AmpDisplayUnit baseUnit = extAu != AmpDisplayUnit.None &&
                AmpDisplayUnitCategory( extAu ) == AmpDisplayUnitCategory( scaled.NativeUnit ) ?
                extAu : scaled.NativeUnit;
            AmpDisplayUnit minUnit = baseUnit, maxUnit = baseUnit;

            enAmplitudeUnits baseCategory = AmpDisplayUnitCategory( baseUnit );
            enUnitSystem? baseSystem = AmpDisplayUnitSystem( baseUnit );
            if( baseSystem == null )
            {
                return AmpDisplayUnit.None;
            }

            // First, iterate through the set of data sets to find the min and max in terms of native units
            for( int i = 0; i < dataSets.Length; i++ )
            {
                scaled = dataSets[i] as ScaledDataSetF;

                // We're only interested in the ScaledDataSetF types so far
                if( scaled != null )
                {
                    if( AmpDisplayUnitCategory( scaled.NativeUnit ) != baseCategory )  // Check for different unit categories
                    {
                        return AmpDisplayUnit.None;
                    }
                    else if( AmpDisplayUnitSystem( scaled.NativeUnit ) != baseSystem )  // Check for different unit systems
                    {
                        return AmpDisplayUnit.None;
                    }
                    // This compares native units, not current display units. If all natives are
                    // the same, display units that differ are left unchanged.
                    if( scaled.NativeUnit < minUnit )
                    {
                        minUnit = scaled.NativeUnit;
                    }
                    if( scaled.NativeUnit > maxUnit )
                    {
                        maxUnit = scaled.NativeUnit;
                    }
                }
            }

            // Setting DispUnit converts the values in place through the property setter and
            // invalidates the cached limits.
            if( minUnit != maxUnit )  // If the min and max aren't the same, we now have to convert every data set to the max, more refined unit
            {
                for( int i = 0; i < dataSets.Length; i++ )
                {
                    scaled = dataSets[i] as ScaledDataSetF;
                    if( scaled != null && scaled.DispUnit != maxUnit )
                    {
                        scaled.DispUnit = maxUnit;
                    }
                }
            }

            // At this point, all of the units in dataSets should be set to maxUnit as the consistent display unit
            return maxUnit;
        }

        // Convert the units of each data set from its own native unit, to the specified extAu (see above about how extAu works)
        // This is different from NormalizeUnits where everything is converted to the "highest" native unit present
        public static AmpDisplayUnit ConvertUnits( ScaledDataSet[] dataSets, AmpDisplayUnit extAu = AmpDisplayUnit.None )
        {
            // The same preconditions apply as in NormalizeUnits: the array must not be null and
            // must contain at least one ScaledDataSetF.
            if( dataSets.Length == 0 )
            {
                return AmpDisplayUnit.None;
            }

            // Find the first ScaledDataSetF
            ScaledDataSetF scaled = null;
            for( int i = 0; i < dataSets.Length; i++ )
            {
                scaled = dataSets[i] as ScaledDataSetF;
                if( scaled != null )
                {
                    break;
                }
            }

            // okAu is computed but nothing reads it. The checks below use extAu directly, so a
            // None extAu returns None at the system check.
            bool okAu = extAu != AmpDisplayUnit.None && AmpDisplayUnitCategory( extAu ) == AmpDisplayUnitCategory( scaled.NativeUnit );

            // Every data set's native unit must match extAu's category and system. No data set is
            // converted unless all of them pass, because the checks run before any conversion.
            enAmplitudeUnits auCategory = AmpDisplayUnitCategory( extAu );
            enUnitSystem? auSystem = AmpDisplayUnitSystem( extAu );
            if( auSystem == null )
            {
                return AmpDisplayUnit.None;
            }

            // First, iterate through the set of data sets to find validate that each has the same unit system
            for( int i = 0; i < dataSets.Length; i++ )
            {
                scaled = dataSets[i] as ScaledDataSetF;

                // We only care about ScaledDataSetF types
                if( scaled != null )
                {
                    if( AmpDisplayUnitCategory( scaled.NativeUnit ) != auCategory )  // Check for different unit categories
                    {
                        return AmpDisplayUnit.None;
                    }
                    else if( AmpDisplayUnitSystem( scaled.NativeUnit ) != auSystem )  // Check for different unit systems
                    {
                        return AmpDisplayUnit.None;
                    }
                }
            }

            for( int i = 0; i < dataSets.Length; i++ )
            {
                scaled = dataSets[i] as ScaledDataSetF;

                if( scaled != null )
                {
                    // See if the display unit of this particular data set does not match the desired extAu
                    if( scaled.DispUnit != extAu )
                    {
                        // If so, convert the data set to the desired extAu
                        scaled.DispUnit = extAu;
                    }
                }
            }

            // At this point, all of the units in dataSets should be set to extAu as the consistent display unit
            return extAu;
        }

        // Scan an array of ScaledDataSetF and find the most appropriate unit to
        //   display all of the data sets simultaneously (It's probably a good default)
        public static AmpDisplayUnit OptimalUnit( ScaledDataSetF[] dataSets )
        {
            // Throws on a null array or a null element. This is the same finest-native-unit rule
            // as NormalizeUnits, but without changing anything.
            if( dataSets.Length == 0 )
            {
                return AmpDisplayUnit.None;
            }

            AmpDisplayUnit minUnit = dataSets[0].NativeUnit, maxUnit = dataSets[0].NativeUnit;
            enAmplitudeUnits auCategory = AmpDisplayUnitCategory( dataSets[0].NativeUnit );
            enUnitSystem? auSystem = AmpDisplayUnitSystem( dataSets[0].NativeUnit );
            if( auSystem == null )
            {
                return AmpDisplayUnit.None;
            }

            for( int i = 1; i < dataSets.Length; i++ )
            {
                if( AmpDisplayUnitCategory( dataSets[i].NativeUnit ) != auCategory )  // Check for different unit categories
                {
                    return AmpDisplayUnit.None;
                }
                else if( AmpDisplayUnitSystem( dataSets[i].NativeUnit ) != auSystem )  // Check for different unit systems
                {
                    return AmpDisplayUnit.None;
                }
                if( dataSets[i].NativeUnit < minUnit )
                {
                    minUnit = dataSets[i].NativeUnit;
                }
                if( dataSets[i].NativeUnit > maxUnit )
                {
                    maxUnit = dataSets[i].NativeUnit;
                }
            }

            return maxUnit;  // Max is the most refined unit used
        }

        /// <summary>
        /// minMils and maxMils are in raw units, which are mils for displacement. The coarsest unit
        /// is tried first, and it is chosen when the max or the span exceeds the threshold. For
        /// example, maxMils 30000 is 2.5 ft, giving Feet; maxMils 800 is 0.8 in, giving Inches.
        /// </summary>
        public static AmpDisplayUnit SelectAmplitudeUnit( enUnitSystem unitSystem, enAmplitudeUnits ampUnitType, double minMils, double maxMils )
        {
            if( ampUnitType == enAmplitudeUnits.Displacement )
            {
                double newMin, newMax;

                // Currently, we're using 2 and 0.5 as magic values
                if( unitSystem == enUnitSystem.Imperial )
                {
                    newMin = minMils * ( 1.0 / 12000 );
                    newMax = maxMils * ( 1.0 / 12000 );
                    if( newMax > 2 || newMax - newMin > 2 )
                    {
                        return AmpDisplayUnit.Feet;
                    }

                    newMin = minMils * ( 1.0 / 1000 );
                    newMax = maxMils * ( 1.0 / 1000 );
                    if( newMax > 0.5 || newMax - newMin > 0.5 )
                    {
                        return AmpDisplayUnit.Inches;
                    }

                    return AmpDisplayUnit.Mils;
                }
                else
                {
                    // The metric steps all use a threshold of 2. For example, 100 mils is about
                    // 2.54 mm, giving Millimeters, and 50 mils is 1.27 mm, giving Microns.
                    newMin = minMils * ( 1.0 / 39370.07874015748 );
                    newMax = maxMils * ( 1.0 / 39370.07874015748 );
                    if( newMax > 2 || newMax - newMin > 2 )
                    {
                        return AmpDisplayUnit.Meters;
                    }

                    newMin = minMils * ( 1.0 / 393.70078740157476 );
                    newMax = maxMils * ( 1.0 / 393.70078740157476 );
                    if( newMax > 2 || newMax - newMin > 2 )
                    {
                        return AmpDisplayUnit.Centimeters;
                    }

                    newMin = minMils * ( 1.0 / 39.37007874015748 );
                    newMax = maxMils * ( 1.0 / 39.37007874015748 );
                    if( newMax > 2 || newMax - newMin > 2 )
                    {
                        return AmpDisplayUnit.Millimeters;
                    }

                    return AmpDisplayUnit.Microns;
                }
            }
            else if( ampUnitType == enAmplitudeUnits.Velocity )
            {
                if( unitSystem == enUnitSystem.Imperial )
                {
                    return AmpDisplayUnit.InchesPerSec;
                }
                else
                {
                    return AmpDisplayUnit.MillimetersPerSec;
                }
            }
            else if( ampUnitType == enAmplitudeUnits.Acceleration )
            {
                return AmpDisplayUnit.Gs;
            }
            else
            {
                // The Other category lands here.
                throw new Exception( "Helpers.SelectAmplitudeUnit - Unrecognized ampUnitType" );
            }
        }

        /// <summary>
        /// None has no label and throws.
        /// </summary>
        public static string AmplUnitString( AmpDisplayUnit dispUnit )
        {
            switch( dispUnit )
            {
                case AmpDisplayUnit.Mils: return "mils";
                case AmpDisplayUnit.Inches: return "in";
                case AmpDisplayUnit.Feet: return "ft";
                case AmpDisplayUnit.Microns: return "µm";
                case AmpDisplayUnit.Millimeters: return "mm";
                case AmpDisplayUnit.Centimeters: return "cm";
                case AmpDisplayUnit.Meters: return "m";
                case AmpDisplayUnit.InchesPerSec: return "in/sec";
                case AmpDisplayUnit.MillimetersPerSec: return "mm/sec";
                case AmpDisplayUnit.Gs: return "g";
                default: throw new Exception( "Helpers.AmplUnitString - unrecognized dispUnit" );
            }
        }

        // Rounds a double to at most maxDec decimals (default 1)
        public static double PrettyRound( double val, int maxDec = 1 )
        {
            double[] rnd = new double[maxDec + 1];

            // Round the value to each decimal point
            for( int i = maxDec; i >= 0; i-- )
            {
                rnd[i] = Math.Round( val, i );
            }

            // Start from the most decimals and work our way down, returning the first
            // rounded value that differs from the next coarser one.
            // For example, if maxDec is 2, we have
            //   rnd[0] = Math.Round( val, 0 );         // All DIGITS rounded away
            //   rnd[1] = Math.Round( val, 1 );         // DIGITS for tenths (e.g. 2.x)
            //   rnd[2] = Math.Round( val, 2 );         // DIGITS for hundredths (e.g. 2.xx)

            for( int i = maxDec; i > 0; i-- )
            {
                // Trailing zero digits make neighbouring roundings equal, so the loop drops to
                // fewer decimals.
                if( rnd[i] != rnd[i - 1] )
                {
                    return rnd[i];
                }
            }

            return rnd[0];
        }
    }
}
