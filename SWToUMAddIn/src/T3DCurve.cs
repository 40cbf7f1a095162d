namespace SWToUMAddIn
{
    /* Kinds of logical curves */
    public enum TCurveType
    {
        ctLine,
        ctEllipse,
        ctArc,
        ctBcurve
    }

    /* Logical curve: an edge with its parameter range */
    public class T3DCurve
    {
        public double TMin;
        public double TMax;
        public TCurveType mType;
        public T3DCurveParam mCurveParam;

        /// <summary>
        /// True for a curve of the same type with the same TMin, TMax and parameter values, so
        /// that an edge shared by two faces is written once.
        /// </summary>
        public bool EqualTo(T3DCurve aCurve)
        {
            if (aCurve == null || aCurve.mType != mType || aCurve.TMin != TMin || aCurve.TMax != TMax)
            {
                return false;
            }
            int ACount = mCurveParam.DataCount();
            if (aCurve.mCurveParam.DataCount() != ACount)
            {
                return false;
            }
            for (int I = 0; I < ACount; I++)
            {
                if (aCurve.mCurveParam.GetDataValue(I) != mCurveParam.GetDataValue(I))
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            // The type is written without its prefix, for example ctArc as arc.
            string tempString = "\r\nwith curve; type=" + mType.ToString().Substring(2).ToLower() + ";";
            tempString += "\r\n  tmin=" + GlobalTools.DoubleToString(TMin) + ";";
            tempString += "\r\n  tmax=" + GlobalTools.DoubleToString(TMax) + ";";
            return tempString + mCurveParam.ToString();
        }
    }
}
