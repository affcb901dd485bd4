/*
 * Stores a polygon as an ordered list of System.Drawing.Point vertices on top of Vector, with the
 * last vertex joined back to the first. contains uses an even-odd crossing test: the result flips
 * at each edge crossed by a ray from the point toward larger x.
 */
using SELTANIA.Vision.Util;

using System.Drawing;

using System;


namespace SELTANIA.Vision.Recognition
{	
public class Polygon:Vector {
    
    public void addPoint(int x, int y) {
		addElement(new Point(x, y));
	}
	public int getX(int i) {
		return ((Point) elementAt(i)).X;
	}
	public int getY(int i) {
		return ((Point) elementAt(i)).Y;
	}
	public bool contains(int x, int y) {
        
		bool b= contains1(x, y);
		return b;
	}
	
	private bool contains1(int x, int y) {
      int i, j;
      bool c = false;
      
      i=0;
      // j starts at the last vertex, so the first edge tested is the closing one; after that,
      // j=i++ keeps j one vertex behind i.
      j=size() - 1;
      while (i < size()) {
        // The half-open test counts a vertex on the ray once, skips horizontal edges and keeps the
        // divisor nonzero; the division is integer division and truncates. Example: for the square
        // (0,0),(10,0),(10,10),(0,10) and point (5,5), only the two vertical edges span y = 5.
        // Their crossing x values are 0 and 10, and only 5 < 10 holds, so the result flips once
        // and the point is inside.
        if ((((getY(i)<=y) && (y<getY(j))) ||
          ((getY(j)<=y) && (y<getY(i)))) && (x<(getX(j) - getX(i)) * (y -
          getY(i)) / (getY(j) - getY(i)) + getX(i)))
          c = !c;
     
        j=i++;
      }
      
      return c;
    }
    
    private bool contains2(int x, int y) {
		if (size() <= 2) return false;
         if (!calculateRect().Contains(x, y)) return false;
		 int hits = 0;
			
		 int lastx = getX(size () - 1);
		 int lasty = getY(size () - 1);
		 int curx, cury;
			
		 // Walk the edges of the polygon
		 for (int i = 0; i < size (); lastx = curx, lasty = cury, i++) {
				
			curx = getX(i);
			cury = getY(i);
				
			if (cury == lasty) {
                
				continue;
            }
            
			int leftx;
			if (curx < lastx) {
				if (x >= lastx) {
					continue;
                }
				
				leftx = curx;
			} else {
				if (x >= curx) {
					continue;
                }
				leftx = lastx;
			}
            
			double test1, test2;
			if (cury < lasty) {
				if (y < cury || y >= lasty) {
					continue;
                }
				
				if (x < leftx) {
					hits++;
					continue;
				}
				test1 = x - curx;
				test2 = y - cury;
			} else {
				if (y < lasty || y >= cury) {
					continue;
                }
				
				if (x < leftx) {
					hits++;
					continue;
				}
				
				test1 = x - lastx;
				test2 = y - lasty;
			}
			
			if (test1 < (test2 / (cury - lasty) * (lastx - curx))) {
				hits++;
            }
		}
			
		return !(hits % 2 == 0);
	}
    
    private Rectangle calculateRect() {
		int iMinX = 999999;
		int iMinY = 999999;
		int iMaxX = - 999999;
		int iMaxY = - 999999;

		for (int i = 0; i < size (); i++) {
			int x = getX(i);
			iMinX = Math.Min(iMinX, x);
			iMaxX = Math.Max(iMaxX, x);
			int y = getY(i);
			iMinY = Math.Min(iMinY, y);
			iMaxY = Math.Max(iMaxY, y);
		}

		return new Rectangle(iMinX, iMinY, (iMaxX - iMinX), (iMaxY - iMinY));
	}
}
}
