// Stand-in for SolidWorks' interop assembly SolidWorks.Interop.sldworks: the documents, their
// configurations and components. SolidWorks is not rebuilt: a document is an XML file that
// XmlSerializer reads into these classes (.SLDPRT a PartDoc, .SLDASM an assembly ModelDoc2 whose
// leaf components name their part file), and the classes hand its data out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public interface IModelDoc2
    {
        int GetType();
        string GetTitle();
        string GetPathName();
        object GetActiveConfiguration();
        object GetMassProperties();
        ModelDocExtension Extension { get; }
    }

    /// <summary>
    /// A part or assembly document.
    /// </summary>
    public class ModelDoc2 : IModelDoc2
    {
        public Configuration Configuration = new Configuration();

        private string mPathName;

        /// <summary>
        /// Reads a document file; the components of an assembly read their part files, which
        /// lie beside it.
        /// </summary>
        public static ModelDoc2 Open(string aPathName)
        {
            bool AIsPart = aPathName.EndsWith(".SLDPRT", StringComparison.OrdinalIgnoreCase);
            ModelDoc2 ADocument;
            using (StreamReader AReader = new StreamReader(aPathName))
            {
                ADocument = (ModelDoc2)new XmlSerializer(AIsPart ? typeof(PartDoc) : typeof(ModelDoc2)).Deserialize(AReader);
            }
            ADocument.mPathName = Path.GetFullPath(aPathName);
            if (ADocument.Configuration.RootComponent != null)
            {
                ADocument.Configuration.RootComponent.Open(Path.GetDirectoryName(ADocument.mPathName));
            }
            return ADocument;
        }

        int IModelDoc2.GetType()
        {
            return (int)(this is PartDoc ? swDocumentTypes_e.swDocPART : swDocumentTypes_e.swDocASSEMBLY);
        }

        /// <summary>
        /// The file name without its folder and extension.
        /// </summary>
        public string GetTitle()
        {
            return Path.GetFileNameWithoutExtension(mPathName);
        }

        public string GetPathName()
        {
            return mPathName;
        }

        public object GetActiveConfiguration()
        {
            return Configuration;
        }

        /// <summary>
        /// Only a part has mass properties here.
        /// </summary>
        public virtual object GetMassProperties()
        {
            return null;
        }

        public ModelDocExtension Extension
        {
            get { return new ModelDocExtension(this); }
        }
    }

    /// <summary>
    /// A part document: its bodies, their density in kg/m³ and the material's colour values
    /// (red, green and blue from 0 to 1 first).
    /// </summary>
    public class PartDoc : ModelDoc2
    {
        [XmlAttribute]
        public double Density = 1000;
        [XmlAttribute]
        public double[] MaterialPropertyValues;
        [XmlElement("Body")]
        public List<Body2> Bodies = new List<Body2>();

        public object GetBodies(int aBodyType)
        {
            return Bodies.ToArray();
        }

        public object IBodyObject2()
        {
            return Bodies.Count > 0 ? Bodies[0] : null;
        }

        /// <summary>
        /// The bodies' sums of volume (3), area (4) and mass (5); the add-in reads no more.
        /// </summary>
        public override object GetMassProperties()
        {
            double[] AResult = new double[12];
            foreach (Body2 ABody in Bodies)
            {
                double[] AValue = (double[])ABody.GetMassProperties(Density);
                for (int I = 3; I < 6; I++)
                {
                    AResult[I] += AValue[I];
                }
            }
            return AResult;
        }
    }

    public class ModelDocExtension
    {
        private ModelDoc2 mDocument;

        public ModelDocExtension(ModelDoc2 aDocument)
        {
            mDocument = aDocument;
        }

        public object GetMassProperties(int aAccuracy, ref int aStatus)
        {
            aStatus = 0;
            return mDocument.GetMassProperties();
        }
    }

    /// <summary>
    /// A part has no root component.
    /// </summary>
    public class Configuration
    {
        [XmlAttribute]
        public string Name = "Default";
        public Component2 RootComponent;

        public Component2 IGetRootComponent2()
        {
            return RootComponent;
        }
    }

    public interface IComponent2
    {
        bool IsFixed();
    }

    /// <summary>
    /// A sub-assembly holds child components; a leaf names its part file. Name2 is the
    /// component's path in the assembly, such as "Frame-1/Bolt-2". Xform holds the rotation
    /// (a11, a21, a31, a12, ...) and then the translation. A leaf with no part file stands for a
    /// suppressed component: it has no model document and no bodies.
    /// </summary>
    public class Component2 : IComponent2
    {
        [XmlAttribute]
        public string Name2;
        [XmlAttribute]
        public string PartFile;
        [XmlAttribute]
        public bool Fixed = true;
        [XmlAttribute]
        public double[] Xform;
        [XmlElement("Component")]
        public List<Component2> Children = new List<Component2>();

        private PartDoc mPart;

        internal void Open(string aFolder)
        {
            if (PartFile != null)
            {
                mPart = (PartDoc)ModelDoc2.Open(Path.Combine(aFolder, PartFile));
            }
            foreach (Component2 AChild in Children)
            {
                AChild.Open(aFolder);
            }
        }

        public bool IsFixed()
        {
            return Fixed;
        }

        public object GetChildren()
        {
            return Children.ToArray();
        }

        public int IGetChildrenCount()
        {
            return Children.Count;
        }

        public object[] GetBodies2(int aBodyType)
        {
            return mPart != null ? mPart.Bodies.ToArray() : null;
        }

        public object GetXform()
        {
            return Xform;
        }

        public object GetModelDoc2()
        {
            return mPart;
        }

        public object GetModelMaterialPropertyValues(string aConfigurationName)
        {
            return mPart.MaterialPropertyValues;
        }

        public string GetPathName()
        {
            return mPart.GetPathName();
        }
    }
}
