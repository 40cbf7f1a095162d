/*
 * Stores one triangle as three integer indices that the indexer can read and write, and writes
 * them as a text record.
 */
using System.Linq;

namespace SWToUMAddIn
{
    /*  Facet definition - 3d triangle
        with initialize and convert methods */
    public class TFacet
    {
        private int[] array = new int[3];

        public TFacet(int aValue1, int aValue2, int aValue3)
        {
            array[0] = aValue1;
            array[1] = aValue2;
            array[2] = aValue3;
        }

        /// <summary>
        /// Copies the values into this facet's own array, so later edits to either facet do not
        /// affect the other.
        /// </summary>
        public TFacet(TFacet aValue)
        {
            for (int i = 0; i < 3; i++)
            {
                array[i] = aValue[i];
            }
        }

        public int this[int index]  // Indexer  aFacet[i]
        {
            // from an 1d-array
            get { return array[index]; }
            set { array[index] = value; }
        }

        /// <summary>
        /// Each index goes through DoubleToString, so the facet (1,2,3) is written as "  1,2,3;".
        /// </summary>
        public override string ToString()
        {
            return "  " + GlobalTools.DoubleToString(array[0]) + "," +
                    GlobalTools.DoubleToString(array[1]) + "," +
                    GlobalTools.DoubleToString(array[2]) + ";";
        }
    }
}
