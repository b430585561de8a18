// Stand-in for WW.Cad (CadLib): the drawing model the module reads (layers and the entity kinds
// it draws), filled by DwgReader from an ASCII DXF file.
using System.Collections.Generic;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Math
{
    public struct Point2D
    {
        public double X, Y;
    }

    public struct Point3D
    {
        public double X, Y, Z;
    }
}

namespace WW.Cad.Model
{
    public class DxfModel
    {
        public List<DxfLayer> Layers { get; } = new List<DxfLayer>();
        public List<DxfEntity> Entities { get; } = new List<DxfEntity>();
    }

    public struct EntityColor
    {
        public EntityColor(byte r, byte g, byte b) { R = r; G = g; B = b; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
    }
}

namespace WW.Cad.Model.Tables
{
    public class DxfLayer
    {
        public DxfLayer(string name) { Name = name; }
        public string Name { get; }
        /// <summary>False when the layer is off (a negative colour number).</summary>
        public bool Enabled { get; set; } = true;
        public WW.Cad.Model.EntityColor Color { get; set; } = new WW.Cad.Model.EntityColor(255, 255, 255);
    }
}

namespace WW.Cad.Model.Entities
{
    public abstract class DxfEntity
    {
        /// <summary>The DXF entity name, upper case.</summary>
        public string EntityType { get; internal set; }
        public DxfLayer Layer { get; internal set; }
        public WW.Cad.Model.EntityColor Color { get; internal set; }
        public override string ToString() => EntityType;
    }

    public class DxfLwPolyline : DxfEntity
    {
        public class Vertex
        {
            public double X { get; set; }
            public double Y { get; set; }
        }

        public List<Vertex> Vertices { get; } = new List<Vertex>();
    }

    public class DxfVertex3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>Every POLYLINE, with the VERTEX records up to its SEQEND.</summary>
    public class DxfPolyline3D : DxfEntity
    {
        public List<DxfVertex3D> Vertices { get; } = new List<DxfVertex3D>();
    }

    public class DxfText : DxfEntity
    {
        public string Text { get; internal set; } = "";
        public Point3D AlignmentPoint1;
    }

    public class DxfMText : DxfEntity
    {
        public string Text { get; internal set; } = "";
        public Point3D InsertionPoint;
    }

    public class DxfLine : DxfEntity
    {
        public Point3D Start;
        public Point3D End;
    }

    public class DxfCircle : DxfEntity { }

    /// <summary>Any other entity kind, kept with its DXF name.</summary>
    public class DxfOtherEntity : DxfEntity { }

    public class DxfHatch : DxfEntity
    {
        public class BoundaryPath
        {
            public abstract class Edge { }

            public class LineEdge : Edge
            {
                public Point2D Start;
                public Point2D End;
            }

            /// <summary>An arc, ellipse or spline edge; its geometry is not kept.</summary>
            public class CurveEdge : Edge { }

            public List<Edge> Edges { get; } = new List<Edge>();
        }

        public List<BoundaryPath> BoundaryPaths { get; } = new List<BoundaryPath>();
    }
}

// Namespaces the module imports without using a type from them.
namespace WW.Cad.Base { internal class Placeholder { } }
namespace WW.Cad.Drawing { internal class Placeholder { } }
namespace WW.Cad.Drawing.GDI { internal class Placeholder { } }
namespace WW.Math.Geometry { internal class Placeholder { } }
namespace WW.Geometry { internal class Placeholder { } }
