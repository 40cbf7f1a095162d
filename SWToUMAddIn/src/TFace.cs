namespace SWToUMAddIn
{
    /* Face definition */
    public class TFace
    {
        /* A face definition have two types 
         * of geom definition which have specified edges :
         * one is a triangle container, and
         * another type is a parametric header ! 
         */


        public int[] mEdges;
        public int mTriStartIndex;  // index   
        public int mTriEndIndex;    // index

        public override string ToString()
        {
            // The type field is always written empty.
            string tempString = "\r\nwith face; type=;";

            // A negative mTriStartIndex marks a face with no triangle range, so both indices are
            // left out.
            if (mTriStartIndex > -1)
            {
                tempString += "\r\n  startindex=" + mTriStartIndex.ToString() + ";";
                tempString += "\r\n  endindex=" + mTriEndIndex.ToString() + ";";
            }
            if (mEdges != null)
                if (mEdges.Length != 0)
                {
                    tempString += "\r\n  edges=";
                    for (int i = 0; i < mEdges.Length; i++)
                    {
                        tempString += mEdges[i].ToString() + ",";
                    }
                    // Removes the trailing comma from the last edge.
                    tempString = tempString.Substring(0, tempString.Length - 1) + ";";
                }

            return tempString;
        }
    }
}
