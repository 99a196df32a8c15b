/*
 * Stores a border as a polyline of integer points in a growable ring buffer, running from the top
 * point at head to the bottom point just before tail. It can merge new segments or whole other
 * borders into that polyline: on rows both cover, AddFromLeft keeps whichever lies further right
 * and AddFromRight whichever lies further left. head, tail and empty must be read together, since
 * head == tail means either no points or a full ring and the empty flag decides which. Each merge
 * rebuilds the polyline in one pass: it pops old points from the head with _get and appends output
 * points at the tail with _put, using Intersection to find where the old border crosses the new
 * segment. TestForOverlap, StripeCovered, Top and Bottom only read the points, while CutTopRough
 * and Offset trim or shift them in place.
 */
using System;
using System.Drawing;

namespace MELMEREN.Windows.Forms
{
    public sealed class PolylineBorder
    {
        /// <summary>
        /// Number of slots added each time _put finds the ring full, and the size of the first
        /// array allocated when buffer is null.
        /// </summary>
        private const int expansion_factor = 32;
        /// <summary>
        /// head indexes the first point; tail is the slot the next _put writes, one past the last
        /// point, wrapping to 0.
        /// </summary>
        private int head, tail;
        /// <summary>
        /// Stays null until the first _put when no positive capacity was given; readers check empty
        /// first, so a null buffer is not indexed.
        /// </summary>
        private BorderPoint[] buffer;
        /// <summary>
        /// A mutable value type, so buffer[i].Offset changes the stored element in place and
        /// Array.Clone copies every point.
        /// </summary>
        private struct BorderPoint
        {
            public int X, Y;
            public BorderPoint(int i_x, int i_y)
            {
                this.X = i_x;
                this.Y = i_y;
            }
            public void Offset(int deltaX, int deltaY)
            {
                this.X += deltaX;
                this.Y += deltaY;
            }
        }
        /// <summary>
        /// Intersected marks a crossing within the segment; PositiveDirection is added when the
        /// segment runs along the line's normal.
        /// </summary>
        [Flags]
        private enum IntersectionResult
        {
            None = 0x00,
            Intersected = 0x01,
            PositiveDirection = 0x02,
        }

        public PolylineBorder() : this(0) { }

        /// <summary>
        /// Starts true, so a new border has no points even when a buffer was preallocated.
        /// </summary>
        private bool empty = true;
        public PolylineBorder(int i_capacity)
        {
            // A capacity of zero or less leaves buffer null; _put then allocates expansion_factor
            // slots.
            if(i_capacity>0)buffer = new BorderPoint[i_capacity];
        }
        /// <summary>
        /// Delegates to CopyFrom, so a null source throws ArgumentNullException.
        /// </summary>
        public PolylineBorder(PolylineBorder source)
        {
            this.CopyFrom(source);
        }
        public void CopyFrom(PolylineBorder source)
        {
            if(source==null)throw new ArgumentNullException("source");
            // Array.Clone copies the struct elements, so later edits to either border leave the
            // other unchanged.
            this.buffer = source.buffer==null?null:(BorderPoint[])source.buffer.Clone();
            this.empty = source.empty;
            this.head = source.head;
            this.tail = source.tail;
        }
        public object Clone()
        {
            return new PolylineBorder(this);
        }
        public void Clear()
        {
            // Only the indices are reset; the array is kept for reuse.
            this.empty = true;
            this.head=this.tail=0;
        }
        public bool Empty
        {
            get { return this.empty; }
        }
        public int Top
        {
            get {return empty?0:buffer[head].Y;}
        }
        public int Bottom
        {
            get
            {
                if(empty)return 0;
                int i;
                // tail is one past the last point, so step back one, wrapping from 0 to the last
                // array index.
                if((i=tail-1)<0)i=buffer.GetUpperBound(0);
                return buffer[i].Y;
            }
        }
        public void Offset(int deltaX, int deltaY)
        {
            if(!empty)
            {
                int i = head;
                // do-while, so a full ring, where head already equals tail, is still walked once
                // through all points.
                do
                {
                    buffer[i].Offset(deltaX,deltaY);
                    if(++i>=buffer.GetLength(0))i=0;
                }
                while(i!=tail);
            }
        }
        /// <summary>
        /// Drops leading points but keeps the last one with Y &lt;= upToY, so the edge crossing
        /// upToY stays whole instead of being clipped. Example: Ys 0,10,20,30 with upToY 15 move
        /// head to the 10 point, leaving 10,20,30. If every point has Y &lt;= upToY the border
        /// becomes empty; if the first already exceeds upToY nothing changes.
        /// </summary>
        public void CutTopRough(int upToY)
        {
            if(empty)return;
            int i, p;
            p=i=head;
            for(; ;)
            {
                if(buffer[i].Y>upToY)
                {
                    head = p;
                    break;
                }
                p = i;
                if(++i>=buffer.GetLength(0))i=0;
                if(i==tail)
                {
                    this.empty = true;
                    this.head = this.tail;
                    break;
                }
            }
        }
        public Point[] ToPointArray(int deltaX, int deltaY)
        {
            if(empty)return new Point[0];
            // Point count is tail-head when unwrapped, else the wrapped length; a full ring (head
            // == tail) gives the whole array length.
            Point[] array = new Point[head<tail?tail-head:buffer.GetLength(0)-head+tail];
            for(int i=head, j=0; ;)
            {
                BorderPoint p = buffer[i];
                array[j++] = new Point(p.X+deltaX, p.Y+deltaY);
                if(++i>=buffer.GetLength(0))i=0;
                if(i==tail)
                {
                    break;
                }
            }
            return array;
        }
        /// <summary>
        /// True when y_upper &gt;= Top and y_lower &lt;= Bottom; X values are not consulted.
        /// </summary>
        public bool StripeCovered(int y_upper, int y_lower)
        {
            if(empty)return false;
            if(y_upper<buffer[head].Y)return false;
            int i;
            if((i=tail-1)<0)i=buffer.GetUpperBound(0);
            return y_lower<=buffer[i].Y;
        }
        /// <summary>
        /// Merges segment A–B into the border; where both cover a row the output follows the larger
        /// X, and rows covered by only one come from that one.
        /// </summary>
        public void AddFromLeft(int Ax, int Ay, int Bx, int By)
        {
            // Swap ends so A is the upper one (Ay <= By).
            if(Ay>By)
            {
                int c;
                c = Ax;
                Ax = Bx;
                Bx = c;
                c = Ay;
                Ay = By;
                By = c;
            }
            BorderPoint current, previous, newP; current=previous=newP=new BorderPoint();
            // Pops the first two old points; the merge path needs both.
            if(_get(ref previous) && _get(ref current))
            {
                // c counts the old points still in the ring and stops reading once they are used,
                // since _get would otherwise reach the points this call has already appended at
                // the tail.
                int c = this._count(), lvl;
                // The whole segment lies above the old top: write A, B, an axis-aligned corner,
                // then the old points.
                if(By<previous.Y)
                {
                    _put(new BorderPoint(Ax,Ay));
                    _put(new BorderPoint(Bx,By));
                    if(previous.X!=Bx)
                    {
                        // The corner takes the smaller X of B and the old top point; B=(10,5) and
                        // previous=(4,8) give (4,5).
                        if(previous.X<Bx)
                        {
                            _put(new BorderPoint(previous.X, By));
                        }
                        else
                        {
                            _put(new BorderPoint(Bx, previous.Y));
                        }
                    }
                    _put(previous);
                }
                else
                {
                    // The normal (By-Ay, Ax-Bx) is perpendicular to A–B; a PositiveDirection
                    // crossing means the old edge passes to the normal's side, which for a
                    // non-horizontal segment is its right.
                    int dY = By-Ay, dX = Ax-Bx;
                    // covered is true while the segment, not the old border, supplies the written
                    // points.
                    bool covered;
                    IntersectionResult result;
                    // Copy unchanged every old point above row Ay.
                    while(current.Y<Ay)
                    {
                        _put(previous);
                        previous = current;
                        // All old points lie above Ay: write the last one, a corner, then A and B
                        // below them.
                        if(c--<=0 || !_get(ref current))
                        {
                            _put(previous);
                            if(previous.X!=Ax)
                            {
                                if(previous.X<Ax)
                                {
                                    _put(new BorderPoint(previous.X, Ay));
                                }
                                else
                                {
                                    _put(new BorderPoint(Ax, previous.Y));
                                }
                            }
                            _put(new BorderPoint(Ax,Ay));
                            _put(new BorderPoint(Bx,By));
                            return;
                        }
                    }
                    // previous.Y < Ay only if the loop ran; otherwise the original top point is at
                    // or below Ay.
                    if(previous.Y<Ay)
                    {
                        _put(previous);
                        lvl = previous.X<current.X?previous.X:current.X;
                        // Probes row Ay from the left up to Ax against the line of edge
                        // previous–current; a hit means that edge is at or left of A on this row,
                        // so the segment takes over at the crossing point.
                        covered = Intersection(lvl<Ax?lvl:Ax, Ay, Ax, Ay, previous.X, previous.Y, current.Y-previous.Y, previous.X-current.X, out newP.X, out newP.Y)!=IntersectionResult.None;
                        if(covered)
                        {
                            _put(newP);
                            _put(new BorderPoint(Ax,Ay));
                            // Later crossing tests start from the crossing point, not from the old
                            // vertex above it.
                            previous=newP;
                        }
                    }
                    else if(previous.Y==Ay)
                    {
                        // Same row: keep the larger X.
                        covered = previous.X<=Ax;
                        _put(new BorderPoint(covered?Ax:previous.X, Ay));
                    }
                    else
                    {
                        _put(new BorderPoint(Ax,Ay));
                        // The segment starts above the old top. A hit on the span from the
                        // segment's smaller X to the old top point leaves covered false, and that
                        // crossing point and the old top point are written.
                        covered = Intersection(Ax<Bx?Ax:Bx, previous.Y, previous.X, previous.Y, Ax, Ay, dY, dX, out newP.X, out newP.Y)==IntersectionResult.None;
                        if(!covered)
                        {
                            _put(newP);
                            _put(previous);
                        }
                    }
                    // Walks old edges within the segment's rows; a crossing whose direction
                    // matches covered switches sides and writes the crossing point, and old
                    // vertices are written only while not covered.
                    while(current.Y<=By)
                    {
                        result = Intersection(previous.X,previous.Y, current.X,current.Y, Ax,Ay, dY, dX, out newP.X, out newP.Y);
                        if(result!=IntersectionResult.None && covered==((result&IntersectionResult.PositiveDirection)!=0))
                        {
                            _put(newP);
                            covered = !covered;
                        }
                        if(!covered)
                        {
                            _put(current);
                        }
                        previous = current;
                        // The old border ends inside the segment's rows: finish with B when
                        // covered, with the larger X when the last point is on row By, or
                        // otherwise with the segment's point on the last point's row followed by
                        // B.
                        if(c--<=0 || !_get(ref current))
                        {
                            if(covered)
                            {
                                _put(new BorderPoint(Bx,By));
                                return;
                            }
                            if(previous.Y==By)
                            {
                                _put(new BorderPoint(Bx>=previous.X?Bx:previous.X, By));
                                return;
                            }
                            if(Intersection((Ax<Bx?Ax:Bx)-1, previous.Y, Ax>Bx?Ax:Bx, previous.Y, Ax,Ay, dY, dX, out newP.X, out newP.Y)!=IntersectionResult.None)
                            {
                                _put(newP);
                                _put(new BorderPoint(Bx,By));
                            }
                            return;
                        }
                    }
                    // This edge reaches below By, so its crossing counts only when it lies at or
                    // above row By.
                    result = Intersection(previous.X,previous.Y, current.X,current.Y, Ax,Ay, dY, dX, out newP.X, out newP.Y);
                    if(result!=IntersectionResult.None && newP.Y<=By && covered==((result&IntersectionResult.PositiveDirection)!=0))
                    {
                        _put(newP);
                        covered = !covered;
                    }
                    // Still covered at By: a hit means the old edge on row By is at or left of B,
                    // so B and then that point step back onto the old border.
                    if(covered)
                    {
                        if(Intersection(previous.X<current.X?previous.X:current.X, By, Bx, By, previous.X, previous.Y, current.Y-previous.Y, previous.X-current.X, out newP.X, out newP.Y)!=IntersectionResult.None)
                        {
                            _put(new BorderPoint(Bx,By));
                            _put(newP);
                        }
                    }
                }
                // Copy the remaining old points, from current onward.
                do
                {
                    _put(current);
                }
                while(c-->0 && _get(ref current));
            }
            else
            {
                // Fewer than two points could be popped, so only A and B are written.
                _put(new BorderPoint(Ax,Ay));
                _put(new BorderPoint(Bx,By));
            }
        }
        /// <summary>
        /// Feeds each edge of border, shifted by (x,y), to the segment overload; border is read
        /// through _track without being changed. A single-point border adds a zero-length segment.
        /// </summary>
        public void AddFromLeft(PolylineBorder border, int x, int y)
        {
            if(border==null)throw new ArgumentNullException("border");
            int i = border.head;
            BorderPoint p, n;
            n = new BorderPoint();
            // firstCall lets the walk start even when head equals tail in a full ring.
            if(border._track(ref i,true,ref n))
            {
                p = n;
                n.X += x;
                n.Y += y;
                if(border._track(ref i,false,ref p))
                {
                    do
                    {
                        p.X += x;
                        p.Y += y;
                        this.AddFromLeft(n.X, n.Y, p.X, p.Y);
                        n = p;
                    }
                    while(border._track(ref i,false,ref p));
                }
                else
                {
                    this.AddFromLeft(n.X, n.Y, n.X, n.Y);
                }
            }
        }
        /// <summary>
        /// Mirrors AddFromLeft with X comparisons reversed and the normal negated to (Ay-By,
        /// Bx-Ax), so on shared rows the output follows the smaller X.
        /// </summary>
        public void AddFromRight(int Ax, int Ay, int Bx, int By)
        {
            if(Ay>By)
            {
                int c;
                c = Ax;
                Ax = Bx;
                Bx = c;
                c = Ay;
                Ay = By;
                By = c;
            }
            BorderPoint current, previous, newP; current=previous=newP=new BorderPoint();
            if(_get(ref previous) && _get(ref current))
            {
                int c = this._count(), lvl;
                if(By<previous.Y)
                {
                    _put(new BorderPoint(Ax,Ay));
                    _put(new BorderPoint(Bx,By));
                    if(previous.X!=Bx)
                    {
                        // Here the corner takes the larger X of B and the old top point.
                        if(previous.X>Bx)
                        {
                            _put(new BorderPoint(previous.X, By));
                        }
                        else
                        {
                            _put(new BorderPoint(Bx, previous.Y));
                        }
                    }
                    _put(previous);
                }
                else
                {
                    int dY = Ay-By, dX = Bx-Ax;
                    bool covered;
                    IntersectionResult result;
                    while(current.Y<Ay)
                    {
                        _put(previous);
                        previous = current;
                        if(c--<=0 || !_get(ref current))
                        {
                            _put(previous);
                            if(previous.X!=Ax)
                            {
                                if(previous.X>Ax)
                                {
                                    _put(new BorderPoint(previous.X, Ay));
                                }
                                else
                                {
                                    _put(new BorderPoint(Ax, previous.Y));
                                }
                            }
                            _put(new BorderPoint(Ax,Ay));
                            _put(new BorderPoint(Bx,By));
                            return;
                        }
                    }
                    if(previous.Y<Ay)
                    {
                        _put(previous);
                        lvl = previous.X>current.X?previous.X:current.X;
                        covered = Intersection(Ax, Ay, lvl>Ax?lvl:Ax, Ay, previous.X, previous.Y, current.Y-previous.Y, previous.X-current.X, out newP.X, out newP.Y)!=IntersectionResult.None;
                        if(covered)
                        {
                            _put(newP);
                            _put(new BorderPoint(Ax,Ay));
                            previous=newP;
                        }
                    }
                    else if(previous.Y==Ay)
                    {
                        // Same row: keep the smaller X.
                        covered = previous.X>=Ax;
                        _put(new BorderPoint(covered?Ax:previous.X, Ay));
                    }
                    else
                    {
                        _put(new BorderPoint(Ax,Ay));
                        covered = Intersection(Ax>Bx?Ax:Bx, previous.Y, previous.X, previous.Y, Ax, Ay, dY, dX, out newP.X, out newP.Y)==IntersectionResult.None;
                        if(!covered)
                        {
                            _put(newP);
                            _put(previous);
                        }
                    }
                    while(current.Y<=By)
                    {
                        result = Intersection(previous.X,previous.Y, current.X,current.Y, Ax,Ay, dY, dX, out newP.X, out newP.Y);
                        if(result!=IntersectionResult.None && covered==((result&IntersectionResult.PositiveDirection)!=0))
                        {
                            _put(newP);
                            covered = !covered;
                        }
                        if(!covered)
                        {
                            _put(current);
                        }
                        previous = current;
                        if(c--<=0 || !_get(ref current))
                        {
                            if(covered)
                            {
                                _put(new BorderPoint(Bx,By));
                                return;
                            }
                            if(previous.Y==By)
                            {
                                _put(new BorderPoint(Bx<=previous.X?Bx:previous.X, By));
                                return;
                            }
                            if(Intersection((Ax<Bx?Ax:Bx)-1, previous.Y, Ax>Bx?Ax:Bx, previous.Y, Ax,Ay, dY, dX, out newP.X, out newP.Y)!=IntersectionResult.None)
                            {
                                _put(newP);
                                _put(new BorderPoint(Bx,By));
                            }
                            return;
                        }
                    }
                    result = Intersection(previous.X,previous.Y, current.X,current.Y, Ax,Ay, dY, dX, out newP.X, out newP.Y);
                    if(result!=IntersectionResult.None && newP.Y<=By && covered==((result&IntersectionResult.PositiveDirection)!=0))
                    {
                        _put(newP);
                        covered = !covered;
                    }
                    if(covered)
                    {
                        if(Intersection(previous.X>current.X?previous.X:current.X, By, Bx, By, previous.X, previous.Y, current.Y-previous.Y, previous.X-current.X, out newP.X, out newP.Y)!=IntersectionResult.None)
                        {
                            _put(new BorderPoint(Bx,By));
                            _put(newP);
                        }
                    }
                }
                do
                {
                    _put(current);
                }
                while(c-->0 && _get(ref current));
            }
            else
            {
                _put(new BorderPoint(Ax,Ay));
                _put(new BorderPoint(Bx,By));
            }
        }
        /// <summary>
        /// Same walk as the AddFromLeft overload, feeding AddFromRight.
        /// </summary>
        public void AddFromRight(PolylineBorder border, int x, int y)
        {
            if(border==null)throw new ArgumentNullException("border");
            int i = border.head;
            BorderPoint p, n;
            n = new BorderPoint();
            if(border._track(ref i,true,ref n))
            {
                p = n;
                n.X += x;
                n.Y += y;
                if(border._track(ref i,false,ref p))
                {
                    do
                    {
                        p.X += x;
                        p.Y += y;
                        this.AddFromRight(n.X, n.Y, p.X, p.Y);
                        n = p;
                    }
                    while(border._track(ref i,false,ref p));
                }
                else
                {
                    this.AddFromRight(n.X, n.Y, n.X, n.Y);
                }
            }
        }
        /// <summary>
        /// Finds the largest horizontal gaps between segment A–B and the border over the rows both
        /// cover: OverlapLeft is the maximum of segmentX - borderX, and OverlapRight the maximum of
        /// borderX - segmentX. Both are sampled at A, B and each border vertex in range, where
        /// these piecewise-linear differences peak. overlapped says whether the refs already hold
        /// values to compare, so calls can accumulate; it comes back unchanged when nothing is
        /// measured.
        /// </summary>
        public bool TestForOverlap(int Ax, int Ay, int Bx, int By, ref int OverlapLeft, ref int OverlapRight, bool overlapped)
        {
            if(this.empty)return overlapped;
            if(Ay>By)
            {
                int c;
                c = Ax;
                Ax = Bx;
                Bx = c;
                c = Ay;
                Ay = By;
                By = c;
            }
            int xMin, xMax;
            if(Ax<Bx)
            {
                xMin=Ax;
                xMax=Bx;
            }
            else
            {
                xMin=Bx;
                xMax=Ax;
            }
            // p and o are the upper and lower ends of the current border edge; both start at head,
            // so the first pass checks the head point alone.
            int i, j; BorderPoint p, o; o=p=buffer[i=head]; BorderPoint I = new BorderPoint();
            while(p.Y<=By)
            {
                if(o.Y>=Ay)
                {
                    // The edge crosses row Ay: compare A with the border's X there. Border X 3 and
                    // Ax 7 give candidates 4 for OverlapLeft and -4 for OverlapRight.
                    if(p.Y<Ay)
                    {
                        if(Intersection(p.X,p.Y, o.X,o.Y, Ax,Ay, 0,1, out I.X, out I.Y)!=IntersectionResult.None)
                        {
                            j = Ax-I.X;
                            if(!overlapped || j>OverlapLeft)OverlapLeft=j;
                            j = -j;
                            if(!overlapped || j>OverlapRight)OverlapRight=j;
                            overlapped = true;
                        }
                    }
                    // The edge reaches below By: compare B with the border's X on row By.
                    if(o.Y>By)
                    {
                        if(Intersection(p.X,p.Y, o.X,o.Y, Bx,By, 0,1, out I.X, out I.Y)!=IntersectionResult.None)
                        {
                            j = Bx-I.X;
                            if(!overlapped || j>OverlapLeft)OverlapLeft=j;
                            j = -j;
                            if(!overlapped || j>OverlapRight)OverlapRight=j;
                            overlapped = true;
                        }
                    }
                    else
                    {
                        // Vertex o lies within the rows; a horizontal segment has no single X, so
                        // its span ends are used.
                        if(Ay==By)
                        {
                            j = xMin-o.X;
                            if(!overlapped || j>OverlapLeft)OverlapLeft=j;
                            j = o.X-xMax;
                            if(!overlapped || j>OverlapRight)OverlapRight=j;
                            overlapped = true;
                        }
                        else if(Intersection(Ax,Ay, Bx,By, o.X,o.Y, 0,1, out I.X, out I.Y)!=IntersectionResult.None)
                        {
                            // Segment's X on row o.Y minus the vertex X.
                            j = I.X-o.X;
                            if(!overlapped || j>OverlapLeft)OverlapLeft=j;
                            j = -j;
                            if(!overlapped || j>OverlapRight)OverlapRight=j;
                            overlapped = true;
                        }
                    }
                }
                if(++i>=buffer.GetLength(0))i=0;
                // The last point was this edge's lower end, so no edges remain.
                if(i==tail)return overlapped;
                p = o;
                o = buffer[i];
            }
            return overlapped;
        }
        /// <summary>
        /// Reads the point at current and advances with wraparound, leaving head untouched. Only
        /// non-first calls stop at tail, so a full ring (head == tail) is not taken as empty.
        /// </summary>
        private bool _track(ref int current, bool firstCall, ref BorderPoint point)
        {
            if(empty)return false;
            if(!firstCall && current==tail)return false;
            point = buffer[current];
            if(++current>=buffer.GetLength(0))current=0;
            return true;
        }
        /// <summary>
        /// Reads the head point without removing it.
        /// </summary>
        private bool _look(ref BorderPoint point)
        {
            if(empty)return false;
            point = buffer[head];
            return true;
        }
        /// <summary>
        /// Pops the head point; empty becomes true once head catches up with tail.
        /// </summary>
        private bool _get(ref BorderPoint point)
        {
            if(!this._look(ref point))return false;
            if(++this.head>=this.buffer.GetLength(0))this.head=0;
            this.empty = this.head==this.tail;
            return true;
        }
        private void _put(BorderPoint point)
        {
            if(this.buffer==null)
            {
                this.buffer = new BorderPoint[expansion_factor];
            }
            else if(tail==head && !empty)
            {
                int j = this.buffer.GetLength(0);
                BorderPoint[] buf = new BorderPoint[j+expansion_factor];
                Array.Copy(this.buffer, buf, this.tail);
                Array.Copy(this.buffer, this.head, buf, this.head+expansion_factor, j-this.head);
                this.buffer = buf;
                this.head += expansion_factor;
            }
            buffer[tail] = point;
            if(tail+1>=buffer.GetLength(0))
            {
                tail = 0;
            }
            else
            {
                ++tail;
            }
            // Any put leaves the ring non-empty, which marks it full when tail wraps onto head.
            empty = false;
        }
        private int _count()
        {
            if(this.empty)return 0;
            if(head<tail)
            {
                return tail-head;
            }
            // A full ring, where head == tail, gives the whole array length here.
            return tail+buffer.GetLength(0)-head;
        }
        /// <summary>
        /// Finds where segment A–B meets the line through LP with normal (LNVx, LNVy). With t =
        /// N·(LP-A) / N·(B-A), a hit needs 0 &lt;= t &lt;= 1. A zero denominator (parallel, even
        /// collinear) returns None with P = (0,0).
        /// </summary>
        private static IntersectionResult Intersection(int Ax, int Ay, int Bx, int By, int LPx, int LPy, int LNVx, int LNVy, out int Px, out int Py)
        {
            int dX, dY;
            dX = Bx-Ax;
            dY = By-Ay;
            int denominator, numerator;
            denominator = LNVx*dX+LNVy*dY;
            if(denominator!=0)
            {
                numerator = LNVx*(LPx-Ax)+LNVy*(LPy-Ay);
                // ^ binds tighter than &&: numerator and denominator must share sign, and
                // |numerator| <= |denominator|.
                if(numerator==0 || (numerator<0 ^ denominator>=0 && (numerator<0?numerator>=denominator:numerator<=denominator)))
                {
                    // Integer division truncates toward zero. A=(0,0), B=(10,20), LP=(0,5) and
                    // normal (0,1) give denominator 20, numerator 5 and P = (50/20, 100/20) =
                    // (2,5).
                    Px = Ax+dX*numerator/denominator;
                    Py = Ay+dY*numerator/denominator;
                    // PositiveDirection when moving from A to B goes along the normal.
                    return denominator<=0?IntersectionResult.Intersected:IntersectionResult.Intersected|IntersectionResult.PositiveDirection;
                }
            }
            Px = Py = 0;
            return IntersectionResult.None;
        }
    }
}
