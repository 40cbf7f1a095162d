// Stand-in for SolidWorks' interop assembly SolidWorks.Interop.sldworks: the geometry of a body.
// Nothing is computed from shapes: each class holds what the document file gives and hands it
// out in the arrays that SolidWorks' methods return.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// A body: its volume in m³, area in m², centre of mass, and inertia tensor for density 1
    /// (Ixx, Iyy, Izz, Ixy, Ixz, Iyz); its edges, and its faces, which name their edges by index.
    /// </summary>
    public class Body2
    {
        [XmlAttribute]
        public double Volume;
        [XmlAttribute]
        public double Area;
        [XmlAttribute]
        public double[] CentreOfMass;
        [XmlAttribute]
        public double[] Inertia;
        [XmlElement("Edge")]
        public List<Edge> Edges = new List<Edge>();
        [XmlElement("Face")]
        public List<Face2> Faces = new List<Face2>();

        public object GetFaces()
        {
            return Faces.Select(AFace => (object)AFace.Of(this)).ToArray();
        }

        /// <summary>
        /// The centre of mass (0 to 2), volume (3), area (4), mass (5) and the inertia tensor
        /// (6 to 11) for the given density.
        /// </summary>
        public object GetMassProperties(double aDensity)
        {
            return CentreOfMass.Concat(new double[] { Volume, Area, Volume * aDensity })
                .Concat(Inertia.Select(AValue => AValue * aDensity)).ToArray();
        }
    }

    /// <summary>
    /// A face: the indices of its edges in the body, those of them that run against the face's
    /// sense, and its triangles (9 floats each). A face without triangles can't be tessellated.
    /// </summary>
    public class Face2
    {
        [XmlAttribute]
        public int[] Edges;
        [XmlAttribute]
        public int[] ReversedEdges;
        [XmlAttribute]
        public float[] Triangles;

        private Body2 mBody;

        internal Face2 Of(Body2 aBody)
        {
            mBody = aBody;
            return this;
        }

        public object GetEdges()
        {
            return Edges.Select(AIndex => (object)mBody.Edges[AIndex]).ToArray();
        }

        public object GetTessTriangles(bool aNoConversion)
        {
            return Triangles;
        }

        internal bool Reverses(Edge aEdge)
        {
            return ReversedEdges != null && ReversedEdges.Any(AIndex => mBody.Edges[AIndex] == aEdge);
        }
    }

    /// <summary>
    /// An edge: its start and end points, its start and end parameters on the curve, and the
    /// curve.
    /// </summary>
    public class Edge
    {
        [XmlAttribute]
        public double[] Start;
        [XmlAttribute]
        public double[] End;
        [XmlAttribute]
        public double[] Parameters;
        public Curve Curve;

        public Curve GetCurve()
        {
            return Curve;
        }

        /// <summary>
        /// The start point, the end point, then the start and end parameters at 6 and 7.
        /// </summary>
        public double[] GetCurveParams2()
        {
            return Start.Concat(End).Concat(Parameters).ToArray();
        }

        public Vertex IGetStartVertex()
        {
            return new Vertex(Start);
        }

        public Vertex IGetEndVertex()
        {
            return new Vertex(End);
        }

        public bool IEdgeInFaceSense2(Face2 aFace)
        {
            return !aFace.Reverses(this);
        }
    }

    /// <summary>
    /// A curve of type Line, Circle, Ellipse or Bcurve. Params holds a circle's centre, axis and
    /// radius, or an ellipse's centre, major radius, major axis, minor radius and minor axis. A
    /// B-curve has its order, dimension (3, or 4 with a weight after each point), periodic flag,
    /// knots, and control points of Dimension values each.
    /// </summary>
    public class Curve
    {
        [XmlAttribute]
        public string Type;
        [XmlAttribute]
        public double[] Params;
        [XmlAttribute]
        public int Order;
        [XmlAttribute]
        public int Dimension = 3;
        [XmlAttribute]
        public bool Periodic;
        [XmlAttribute]
        public double[] Knots;
        [XmlAttribute]
        public double[] Points;

        public bool IsLine()
        {
            return Type == "Line";
        }

        public bool IsCircle()
        {
            return Type == "Circle";
        }

        public bool IsEllipse()
        {
            return Type == "Ellipse";
        }

        public bool IsBcurve()
        {
            return Type == "Bcurve";
        }

        public double[] CircleParams
        {
            get { return Params; }
        }

        public double[] GetEllipseParams()
        {
            return Params;
        }

        /// <summary>
        /// Two doubles that each pack two ints, the first in the low four bytes: dimension and
        /// order, then the number of control points and the periodic flag. The knots and the
        /// control points follow.
        /// </summary>
        public double[] GetBCurveParams(bool aWantCubicIn)
        {
            return new double[] { Pack(Dimension, Order), Pack(Points.Length / Dimension, Periodic ? 1 : 0) }
                .Concat(Knots).Concat(Points).ToArray();
        }

        private static double Pack(int aLow, int aHigh)
        {
            return BitConverter.Int64BitsToDouble(((long)aHigh << 32) | (uint)aLow);
        }
    }

    public class Vertex
    {
        private double[] mPoint;

        public Vertex(double[] aPoint)
        {
            mPoint = aPoint;
        }

        public double[] GetPoint()
        {
            return mPoint;
        }
    }
}
