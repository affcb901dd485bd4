/*
 * Walks a connected foreground area breadth first, handing out one point per getNextPoint call and
 * null once the queue is empty. Visited flags live in the image, so walkers created with
 * initVisited false skip points already claimed.
 */
namespace SELTANIA.Vision.Recognition
{
    public class AreaWalker
    {
        RPoint startPoint = null;
        RImage image = null;

        SELTANIA.Vision.Util.Vector pendingPoints = new SELTANIA.Vision.Util.Vector();

        public AreaWalker(RImage im, RPoint p, bool initVisited)
        {
            startPoint = p;
            image = im;
            if(initVisited)
                image.initializeVisited();
            // The start point is returned first even if it is not foreground; it is marked visited
            // so that no neighbour queues it again.
            image.setVisited(p);
            pendingPoints.addElement(p);
        }

        public  RPoint getNextPoint()
        {
            if(pendingPoints.size() == 0)
                return null;

            RPoint r = (RPoint)pendingPoints.elementAt(0);
            pendingPoints.RemoveAt(0);

            // Every non-null neighbour is marked visited when first seen, even if not foreground,
            // so each is tested once; only foreground ones are queued.
            for(int i = 1; i <= 8; i++ )
            {
                RPoint np = image.getNeightbour(r,i);
                if(np != null)
                    if(!image.getVisited(np))
                    {
                        image.setVisited(np);
                        if(image.getPixel(np) == RImage.FOREGROUND)
                            pendingPoints.addElement(np);
                    }
            }

            return r;
        }
    }
}
