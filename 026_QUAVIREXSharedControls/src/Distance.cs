/*
 * Represents one named, colored distance value, shown as a pushpin marker over an image and owned
 * by a DistanceContainer. Each property setter changes state only when the value differs, and then
 * sets the container's IsDirty flag. Selection changes are reported to the container through
 * SetSelectedDistance. Drawing and hit-testing both unrotate the stored location through the
 * container and map it to display space through the IAnnotatable target, so they agree on where
 * the pin is. A static constructor prepares the shared pushpin bitmaps and the color map that
 * recolors the pin for each instance.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace QUAVIREX.Shared.Controls
{
    public class Distance
    {
        /// <summary>
        /// Owner of this marker: it receives every IsDirty write and every selection change, and it
        /// supplies UnrotatedPoint. It is dereferenced without checks, so it must not be null.
        /// </summary>
        DistanceContainer _distanceContainer;

        Color _color;
        string _name;
        Point _location;
        double _distance;
        bool _active;
        bool _selected;
        /// <summary>
        /// The static constructor overwrites this with the pushpin bitmap's width, so 80 is not the
        /// value read through MarkerSize.
        /// </summary>
        static int _markerSize = 80;

        //For handle resizing
        Dictionary<enResizeMode, Rectangle> _dictionaryHandles;

        static Bitmap _markerBase;
        static Bitmap _marker_0;
        static Bitmap _marker_90;
        static Bitmap _marker_180;
        static Bitmap _marker_270;
        /// <summary>
        /// Two-entry remap shared by every instance. Entry 0 swaps the pin head's color for a
        /// marker color, and entry 1 turns the background color transparent.
        /// </summary>
        static ColorMap[] _colorMap;
        static Size _lastOriginalSize = Size.Empty;

        // Static constructor
		static Distance()
        {
            // Load base image, for pushpin
            _markerBase = QUAVIREX.Shared.Controls.Properties.Resources.pushpin_no_transp;
            
            // The center pixel is sampled as the pin head's color, which Draw replaces with the
            // distance color.
            Color clrCircle = _markerBase.GetPixel( _markerBase.Width / 2, _markerBase.Height / 2 );
            // The top-right corner pixel is taken as the background color to drop.
            Color clrTrans = _markerBase.GetPixel( _markerBase.Width - 1, 0 );

            _colorMap = new ColorMap[2];
            _colorMap[0] = new ColorMap();
            _colorMap[0].OldColor = clrCircle;
            // Red is only a starting value; Draw overwrites NewColor with each instance's color
            // before every use.
            _colorMap[0].NewColor = Color.Red;
            _colorMap[1] = new ColorMap();
            _colorMap[1].OldColor = clrTrans;
            _colorMap[1].NewColor = Color.Transparent;

            // Create 4 pushpins, to use for normal rotation choices
            _marker_0 = QUAVIREX.Shared.Controls.Properties.Resources.pushpin_no_transp;

            _marker_90 = QUAVIREX.Shared.Controls.Properties.Resources.pushpin_no_transp;
            _marker_90.RotateFlip( RotateFlipType.Rotate270FlipNone);

            _marker_180 = QUAVIREX.Shared.Controls.Properties.Resources.pushpin_no_transp;
            _marker_180.RotateFlip( RotateFlipType.Rotate180FlipNone);

            _marker_270 = QUAVIREX.Shared.Controls.Properties.Resources.pushpin_no_transp;
            _marker_270.RotateFlip( RotateFlipType.Rotate90FlipNone);

            // The marker size follows the unrotated bitmap's width. DisplayRect and the selection
            // handles use it as both width and height of a square.
            _markerSize = _marker_0.Width;
        }

        /// <summary>
        /// Starts unselected and inactive with an empty handle dictionary. The location stays at
        /// the default (0,0) until Location or Move sets it.
        /// </summary>
        public Distance(DistanceContainer cont, string name, Color color, double distance )
        {
            _distanceContainer = cont;
            
            _name = name;
            _color = color;
            _distance = distance;
			_selected = false;
			_active = false;
            _dictionaryHandles = new Dictionary<enResizeMode, Rectangle>();
        }

        /// <summary>
        /// Return location in display space. If need image location, use the property "ImageLocation"
        /// </summary>
        /// <see cref="ImageLocation"/>
        public Point Location
        {
            set
            {
                // Comparing first keeps a repeated assignment of the same point from flagging the
                // container as dirty.
                if (_location != value)
                {
                    _location = value;
                    _distanceContainer.IsDirty = true;
                }
            }
            get{ return _location; }
        }

        public Point ImageLocation
        {
            // Maps the stored location back through the container's rotation; Draw and DisplayRect
            // apply the same conversion before going to display space.
            get { return _distanceContainer.UnrotatedPoint(_location); }
        }

        public Color Color
        {
            get{ return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    _distanceContainer.IsDirty = true;
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    _distanceContainer.IsDirty = true;
                }
            }
        }

        public double Value
        {
            get { return _distance; }
            set
            {
                // The comparison is exact, so any different double, however close, marks the
                // container dirty.
                if (_distance != value)
                {
                    _distance = value;
                    _distanceContainer.IsDirty = true;
                }
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Selecting reports this instance to the container and deselecting reports null;
                // neither path sets IsDirty.
                if(_selected != value)
                {
                    _selected = value;
                    if(_selected == false)
                    {
                        // Draw locks the same dictionary while rebuilding it, so this clear cannot
                        // interleave with a rebuild.
                        lock (_dictionaryHandles)
                        {
                            _dictionaryHandles.Clear();
                        }
                        _distanceContainer.SetSelectedDistance(null);
                    }
                    else
                    {
                        _distanceContainer.SetSelectedDistance( this );
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the Selected setter, this only clears the flag. The handle rectangles stay, the
        /// container is not told, and IsDirty is not set.
        /// </summary>
        public void Deselect()
        {
            _selected = false;
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    _active = value;
                    _distanceContainer.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Draws the pin only when editActive is true, but draws the selection handles whenever
        /// Selected is true. touchUI is not read here.
        /// </summary>
        public void Draw(Graphics g, IAnnotatable tgt, bool editActive = false, bool touchUI = false )
        {
            // If rotated, need to unrotate point
            Point unrotPt = _distanceContainer.UnrotatedPoint( _location );

            // Convert to display space
            PointF? pt = tgt.ImageToDisplay((PointF)unrotPt);

            // When the target returns no display point, nothing is drawn and the handle dictionary
            // keeps its previous contents.
            if (pt != null && pt.HasValue == true)
            {
                Bitmap bmpPin = _marker_0;

                // After rounding, the offset below puts the bitmap's center on the mapped point;
                // for a 40 by 40 pin at (100,100), the top-left becomes (80,80).
                Point ptLoc = Point.Round(pt.Value);

                // Adjust so tip of pin is located correctly
                ptLoc.Offset(-bmpPin.Width / 2, -bmpPin.Height / 2 );

                // The color map is static, so this writes this instance's color into the shared
                // entry just before building the attributes. The map then keeps the color of
                // whichever marker was drawn last.
                _colorMap[0].NewColor = _color;

                ImageAttributes imgatr = new ImageAttributes();
                imgatr.SetRemapTable( _colorMap );

                if( editActive )
                {
                    // The destination matches the bitmap size, so the pin is recolored but not
                    // scaled.
                    Rectangle rctDest = new Rectangle(ptLoc, 
                        new Size( bmpPin.Width, bmpPin.Height ));

                    g.DrawImage(bmpPin, rctDest, 
                        0, 0, bmpPin.Width, bmpPin.Height,
                        GraphicsUnit.Pixel, imgatr);
                }

                if(_selected)
                {
                    // draw selected handles in the corners.
                    Pen selPen = new Pen( Color.Black, 0);
                    Brush selBrush = new SolidBrush( Color.White );
                    // Handle circles are 10 pixels across (twice handlesize) and start handlesize
                    // before each anchor, so each is centered on it. An anchor at (50,0) gives a
                    // rectangle from (45,-5) to (55,5).
                    int handlesize = 5;
                    int halfsize = handlesize * 2;

                    //Lock this as we're going to modify the _dictionaryHandles collection
                    lock (_dictionaryHandles)
                    {
                        // The dictionary is rebuilt on every selected draw, so it holds exactly
                        // the eight last-drawn entries. Without this clear, Add would throw on the
                        // repeated keys.
                        _dictionaryHandles.Clear();

                        // North
                        Rectangle rectangle = new Rectangle(ptLoc.X + _markerSize/2 - handlesize, ptLoc.Y - handlesize, halfsize, halfsize );
                        // North sits at the middle of the top edge of a square of side _markerSize
                        // that starts at ptLoc; the other seven handles follow the same pattern on
                        // the edges and corners.
                        g.FillEllipse(selBrush, rectangle );
                        g.DrawEllipse(selPen, rectangle );

                        // The drawn circle is anchored on the pin's display top-left, while the
                        // stored rectangle uses the same offsets from the raw _location. The
                        // dictionary therefore holds the handles in that coordinate space.
                        rectangle = new Rectangle(_location.X + _markerSize / 2 - handlesize, _location.Y - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add( enResizeMode.N, rectangle );


                        // East
                        rectangle = new Rectangle(ptLoc.X + _markerSize - handlesize, ptLoc.Y + _markerSize / 2 - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X + _markerSize - handlesize, _location.Y + _markerSize / 2 - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.E, rectangle);



                        // South
                        rectangle = new Rectangle(ptLoc.X + _markerSize / 2 - handlesize, ptLoc.Y + _markerSize - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X + _markerSize / 2 - handlesize, _location.Y + _markerSize - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.S, rectangle);



                        // West
                        rectangle = new Rectangle(ptLoc.X - handlesize, ptLoc.Y + _markerSize / 2 - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X - handlesize, _location.Y + _markerSize / 2 - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.W, rectangle);



                        // NW
                        rectangle = new Rectangle(ptLoc.X - handlesize, ptLoc.Y - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X - handlesize, _location.Y - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.NW, rectangle);




                        // NE
                        rectangle = new Rectangle(ptLoc.X + _markerSize - handlesize, ptLoc.Y - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X + _markerSize - handlesize, _location.Y - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.NE, rectangle);


                        // SW
                        rectangle = new Rectangle(ptLoc.X - handlesize, ptLoc.Y + _markerSize - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X - handlesize, _location.Y + _markerSize - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.SW, rectangle);


                        // SE
                        rectangle = new Rectangle(ptLoc.X + _markerSize - handlesize, ptLoc.Y + _markerSize - handlesize, halfsize, halfsize);
                        g.FillEllipse(selBrush, rectangle);
                        g.DrawEllipse(selPen, rectangle);

                        rectangle = new Rectangle(_location.X + _markerSize - handlesize, _location.Y + _markerSize - handlesize, halfsize, halfsize);
                        _dictionaryHandles.Add(enResizeMode.SE, rectangle);
                    }
                    // The pen and brush are created on each call and released here, after the lock
                    // has been left.
                    selPen.Dispose();
                    selBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses the same rectangle as DisplayRect, with the click given in display coordinates. An
        /// unmapped location yields an empty rectangle, which contains no point.
        /// </summary>
        public bool IsClicked( Point adjClick, IAnnotatable tgt, bool touchUI=false )
        {
            return DisplayRect(tgt, touchUI).Contains(adjClick);
        }

        public Rectangle DisplayRect(IAnnotatable tgt, bool touchUI = false)
        {
            // If rotated, need to unrotate point
            Point unrotPt = _distanceContainer.UnrotatedPoint( _location );

            // Convert to display space
            PointF? pt = tgt.ImageToDisplay((PointF)unrotPt);

            if (pt != null && pt.HasValue == true)
            {
                Point ptLoc = Point.Round(pt.Value);

                // Centers a square of side _markerSize on the display point, whatever the bitmap's
                // current dimensions.
                ptLoc.Offset(-_markerSize / 2, -_markerSize / 2);

                // Note: Intentionally not using the actual bitmap, since it can be modified by rotation, also, the centering of the target rect needs to be constant
                Rectangle rect = new Rectangle( ptLoc, new Size(_markerSize, _markerSize) );

                // Make click-receptive area slightly larger
                if( touchUI )
                {
                    // With a 40 pixel marker at display point (100,100), the base square is
                    // (80,80,40,40). Touch inflates it by 20 on every side to (60,60,80,80), while
                    // the default adds 2 to give (78,78,44,44).
                    rect.Inflate( _markerSize /2, _markerSize / 2 );
                }
                else
                {
                    rect.Inflate(2, 2);
                }
                return rect;
            }

            // Returned when the target cannot map the point, which IsClicked treats as a miss.
            return Rectangle.Empty;
        }

        /// <summary>
        /// Reports the pushpin bitmap width set by the static constructor.
        /// </summary>
        public static int MarkerSize{ get { return _markerSize; } }



        /// <summary>
        /// Shifts the stored location by a delta directly, bypassing the Location setter but
        /// keeping its dirty rule: a (0,0) delta changes nothing and leaves IsDirty alone.
        /// </summary>
        public void Move(Point dif)
        {
            if(dif.X != 0 || dif.Y != 0)
            {
                _location.X += dif.X;
                _location.Y += dif.Y;
                _distanceContainer.IsDirty = true;
            }
        }
    }
}
