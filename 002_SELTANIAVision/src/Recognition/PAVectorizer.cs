using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Util;


/* This class vectorizes an image by doing the following:
 * It splits the image into objects using a breath-wise search. all visited pixels are marked as visited in the image.
 * The search is performed horizontally, from 0 to width. starting on the y=0 line, and ending at y=height lines.
 * On the incomming image there are two values: FOREGROUND and BACKGROUND. The object segmentation occurs only at the FOREGROUND pixels.
 * 
 * After this step, all PA's [principal axes] are calculated, using the ImageObject class.
 * 
 * Returns a VectorizedImage [which is a vector of lines]
 */
namespace SELTANIA.Vision.Recognition
{
    /// <summary>
    /// Finds foreground regions in row-major scan order and reduces each one whose area lies
    /// strictly between minArea and maxArea to its principal axis.
    /// </summary>
    public class PAVectorizer
    {
        Vector points = new Vector ();		//the points forming the plot
        /// <summary>
        /// Area bounds are exclusive: an object of exactly 30 or 9000 pixels is dropped.
        /// </summary>
        public int minArea = 30;				//The minimum area needed to consider a region to be an object. unproportional.
        public int maxArea = 9000;
        bool[][] visited = null;			//the visited array of pixels/bits
        RPoint pointer = new RPoint (0, 0);	//the current pointer
        int currentI = 0;
        int currentJ = 0;
	
        ProgressMonitor progressMonitor = null;
        public PAVectorizer (ProgressMonitor m)
        {
            progressMonitor = m;
        }
	//the main entry point of the class

        public VectorizedImage vectorize (RImage image)
        {
            VectorizedImage vImage = new VectorizedImage ();		//the output vectorized image
            Vector result = new Vector ();

            // The scan cursor and the visited marks must both be reset, or a second call on the
            // same instance would start mid-image and skip pixels.
            image.initializeVisited ();
            currentI = 0;
            currentJ = 0;

            ImageObject originalObj = findObject (image);
            while (originalObj != null) {
                if (originalObj.getArea () > minArea && originalObj.getArea () < maxArea)
                    result.addElement (originalObj);
                originalObj = findObject (image);				
            }
		
            // Visited marks are cleared again before calculatePA, which receives the same image
            // after segmentation has marked it.
            image.initializeVisited ();
            for (int i = 0; i < result.size (); i++) {
                ImageObject iobj = (ImageObject)result.elementAt (i);
                iobj.calculatePA (image);
                vImage.addObject (iobj);
            }
            return vImage;
        }

        /// <summary>
        /// Resumes from currentJ, so successive calls walk the image once in total; returns null
        /// once every row is exhausted.
        /// </summary>
        ImageObject findObject (RImage image)
        {
            while (currentJ < image.getHeight ()) {	//search for the next pixel
                // currentI restarts at zero for each row, so the cursor is kept per row, not per
                // pixel; the row holding the last object is rescanned but its visited pixels are
                // skipped.
                for (currentI = 0; currentI < image.getWidth (); currentI++) {
                    if (!image.getVisited (currentI, currentJ)) {	//is not visited
                        image.setVisited (currentI, currentJ);
                        // getPixel takes (row, column) while the visited calls take (x, y); the
                        // argument order differs on purpose.
                        if (image.getPixel (currentJ, currentI) == RImage.FOREGROUND) {
                            ImageObject obj = new ImageObject (image, new RPoint (currentI, currentJ));
                            return obj;
                        }				
                    }
                }
                currentJ++;
            }
            return null;
        }

    }
}
