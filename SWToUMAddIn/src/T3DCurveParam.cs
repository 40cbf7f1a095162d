/*
 * Models curve data from the CAD model as flat lists of doubles: each subclass reports a count
 * through DataCount and values by index through GetDataValue, and the base ToString joins them
 * into a "param=...;" text record. The placement, circle, ellipse and arc classes build one layout
 * by inheritance, each adding indices after its parent's, while the line and NURBS classes define
 * their own layouts. TMin and TMax bound the curve parameter.
 */
using System;

namespace SWToUMAddIn
{
    /* 3d curve definition base on solidWords datas
     */
    public abstract class T3DCurveParam
    {
        public double TMin;
        public double TMax;
        public abstract int DataCount();
        public abstract double GetDataValue(int aIndex);
        public override string ToString()
        {
            string result = "\r\n  param=";
            int CountE = DataCount();
            for (int i = 0; i < CountE; i++)
            {
                // Values are rounded to 13 decimals and comma-joined, then the last comma is
                // replaced by ';', so a line from (0,0,0) to (1,0,0) gives "param=0,0,0,1,0,0;".
                result += GlobalTools.DoubleToString(Math.Round(GetDataValue(i), 13)) + ",";
            }
            result = result.Substring(0, result.Length - 1) + ";";
            return result;
        }
    }

    /* 3d placement data :
      * position,
      * matrix of rotation the local axes.
      */
    public class TPlacementData : T3DCurveParam
    {
        public TVector mR;
        public TMatrix3 A01;
        public override int DataCount()
        {
            return -1; // virtual
        }

        /// <summary>
        /// Indices 0 to 2 read the position and 3 to 11 read the matrix row by row; index 7 gives
        /// (7-3)/3 = 1 and (7-3)%3 = 1, so it returns A01[1,1].
        /// </summary>
        public override double GetDataValue(int aIndex)
        {
            if (aIndex < 3)  // position  start: 0 .. 2
            {
                return mR[aIndex];
            }
            else
            {
                if (aIndex < 12) // matrix  start: 3, .. 11
                {
                    return A01[(aIndex - 3) / 3, (aIndex - 3) % 3];
                }
                else
                {
                    return -1;  // other:  // start: 12, .
                }
            }
        }

    }

    /* 3d circle definition */
    public class TCircleParam : TPlacementData
    {
        public double mRadius;
        public override int DataCount()   //returns 13
        {
            return 13; //(int)(9 + 3);
        }

        /// <summary>
        /// Extends the placement layout with the radius at index 12, after the three coordinates
        /// and nine matrix values.
        /// </summary>
        public override double GetDataValue(int aIndex)
        {
            if (aIndex == 12)
                return mRadius;    // radius
            else
                return base.GetDataValue(aIndex);
        }

    }

    /* 3d ellipse definition */
    public class TEllipseParam : TCircleParam
    {
        public double mRadius2;
        public override int DataCount()
        {
            return 14; // (int)(9 + 3 + 1); 
        }

        public override double GetDataValue(int aIndex)
        {
            if (aIndex == 13)
                return mRadius2;   //  radius2
            else
                return base.GetDataValue(aIndex);
        }

    }


    /* 3d arc definition */
    public class TArcParam : TEllipseParam
    {

        /// <summary>
        /// aIndex is a fraction of the parameter range: 0.5 with TMin 0 and TMax π gives the angle
        /// π/2. The point is built on the local xy circle of radius mRadius, rotated as A01 times
        /// the vector and then offset by mR.
        /// </summary>
        public TVector GetPoint(double aIndex)
        {
            double tempDbl = aIndex * (TMax - TMin) + TMin;
            TVector tempPoint = new TVector(mRadius * Math.Cos(tempDbl), mRadius * Math.Sin(tempDbl), 0);
            TVector vectorResult = new TVector();
            tempPoint = tempPoint.Multiply(A01, false);
            vectorResult.Add(mR, tempPoint);
            return vectorResult;
        }
    }

    /* 3d line definition */
    public class TLineParam : T3DCurveParam
    {
        public TVector mStartPoint;
        public TVector mEndPoint;
        public override int DataCount()
        {
            return 6; // (int)3 + 3;
        }

        public override double GetDataValue(int aIndex)
        {
            switch (aIndex)
            {
                case 0:
                    return mStartPoint.mX;
                case 1:
                    return mStartPoint.mY;
                case 2:
                    return mStartPoint.mZ;
                case 3:
                    return mEndPoint.mX;
                case 4:
                    return mEndPoint.mY;
                case 5:
                    return mEndPoint.mZ;
                default:
                    return -1;
            }
        }
    }

    /* 3d nurbs curve definition */
    public class TNurbsParam : T3DCurveParam
    {

        public Boolean mPeriodic;
        public int mDegree;
        public int mDimension;
        public int mNumKnots;
        public double[] mKnotVector;
        public TVector[] mPoints;
        public double[] mWeights;

        private int mDataCount;
        /// <summary>
        /// Four values per control point, so the count follows the length of the weights array.
        /// </summary>
        public override int DataCount() { return mWeights.Length * 4; }  //WeightCount 

        public void SetDataCount(int aValue)
        {
            mDataCount = aValue;
        }

        public override double GetDataValue(int aIndex)
        {

            // 4 datas like in UM interface :  (mPoints,mWeight)
            int ArInd = aIndex / 4;
            int ArMem = aIndex % 4;
            if (ArMem < 3) // mPoints
            {
                return mPoints[ArInd][ArMem];
            }
            else // mWeights
            {
                return mWeights[ArInd];
            }

        }

        /// <summary>
        /// After the param record it appends the periodic flag only when it is set, a fixed type
        /// flag, the degree only when positive, and the knots unrounded and comma-joined, with the
        /// final character replaced by ';'.
        /// </summary>
        public override string ToString()
        {
            string result = base.ToString() + "\r\n  ";
            if (mPeriodic)
            {
                result += " periodic=true;"; // UM
            }
            result += " sldworkstype=true;"; // UM
            if (mDegree > 0)
            {
                result += "degree=" + mDegree.ToString() + ";";
            }
            int CountI = mKnotVector.Length;
            if (CountI != 0)
            {
                result += "  knots=";
                for (int i = 0; i < CountI; i++)
                {
                    result += GlobalTools.DoubleToString(mKnotVector[i]) + ",";
                }
            }
            result = result.Substring(0, result.Length - 1) + ";";
            return result;

        }
    }


}
