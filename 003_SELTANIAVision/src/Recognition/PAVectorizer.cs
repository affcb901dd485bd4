using SELTANIA.Vision.Util;

using SELTANIA.Vision.Progress.core;

namespace SELTANIA.Vision.Recognition
{	
	/// <summary>
	/// Class to detect all objects in a image, and extract pa of those objects
	/// </summary>
	public class PAVectorizer {
		
		private Vector points = new Vector();
		/// <summary>
		/// Only objects with area strictly between 30 and 9000 are kept.
		/// </summary>
		public int minArea = 30;
		public int maxArea = 9000;
		private bool[][] visited = null;
	    private RPoint pointer= new RPoint(0, 0);
		private int currentI= 0;
		private int currentJ= 0;
        private ProgressMonitor progressMonitor= null;
        public PAVectorizer(ProgressMonitor m) {
            progressMonitor = m;
        }

		/// <summary>
		/// Vectorize all objects from image.
		/// s1 Execute find object and store
		/// s2 Calculate PA object for every object
		/// </summary>
		public VectorizedImage vectorize(RImage image) {
			VectorizedImage vi = new VectorizedImage();
			Vector v = new Vector();
			image.initializeVisited();
			currentI = 0;
			currentJ = 0;
			ImageObject o = findObject(image);
			while (o != null) {
				if (o.getArea() > minArea && o.getArea() < maxArea) v.addElement(o);
				o = findObject(image);
			}
			// calculatePA runs over the kept objects after the scan has finished, and the visited
			// flags are reset before it.
			image.initializeVisited();
			for (int i= 0; i<v.size (); i++) {
				o = (ImageObject) v.elementAt(i);
			    o.calculatePA(image);
                vi.addObject(o);
            }
			return vi;
		}
		/// <summary>
		/// Private
		/// Find objects in a image
		/// </summary>
        private ImageObject findObject(RImage image)
        {
            while (currentJ < image.getHeight())
            {
                currentI = 0;
                while (currentI < image.getWidth())
                {
                    // Scanning resumes where the last object was found. Pixels already visited by
                    // an earlier object's walk are skipped, so no object is found twice.
                    bool irv = image.getVisited(currentI, currentJ);
                    if (!irv)
                    {
                        image.setVisited(currentI, currentJ);
                        // Here getPixel takes the row first (currentJ, then currentI), unlike the
                        // visited calls.
                        if (image.getPixel(currentJ, currentI) == RImage.FOREGROUND)
                        {
                            ImageObject o = new ImageObject(image, new RPoint(currentI, currentJ));
                            return o;
                        }
                    }
                    currentI++;
                }
                currentJ++;
            }
            return null;
        }
	} // PAVectorizer
}
