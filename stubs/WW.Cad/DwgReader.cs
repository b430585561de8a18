// Stand-in for WW.Cad's DwgReader. Limits: it reads the drawing saved as an ASCII DXF file
// (group code and value on alternate lines); binary DWG and binary DXF are not read. Text is
// read as UTF-8, whatever the file's code page. BLOCKS are not expanded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.IO
{
    public static class DwgReader
    {
        /// <summary>Reads the layers in table order and the model-space entities in file order.
        /// Throws when the file is missing or is not ASCII DXF.</summary>
        public static DxfModel Read(string path)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length < 2 || lines[0].Trim() != "0")
                throw new InvalidDataException(path + " is not an ASCII DXF file.");
            var pairs = new List<(int Code, string Value)>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
                pairs.Add((int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1].Trim()));

            var model = new DxfModel();
            string section = null;
            DxfPolyline3D polyline = null;
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].Code != 0) continue;
                string type = pairs[i].Value;
                int end = i + 1;
                while (end < pairs.Count && pairs[end].Code != 0) end++;
                var record = pairs.GetRange(i + 1, end - i - 1);
                if (type == "SECTION") section = record.FirstOrDefault(p => p.Code == 2).Value;
                else if (type == "ENDSEC") section = null;
                else if (section == "TABLES" && type == "LAYER") ReadLayer(model, record);
                else if (section == "ENTITIES")
                {
                    if (type == "VERTEX" && polyline != null)
                        polyline.Vertices.Add(new DxfVertex3D { X = Number(record, 10), Y = Number(record, 20), Z = Number(record, 30) });
                    else if (type == "SEQEND") polyline = null;
                    else if (Text(record, 67) != "1")
                    {
                        DxfEntity entity = ReadEntity(model, type, record);
                        model.Entities.Add(entity);
                        polyline = entity as DxfPolyline3D;
                    }
                }
                i = end - 1;
            }
            return model;
        }

        private static void ReadLayer(DxfModel model, List<(int Code, string Value)> record)
        {
            var layer = FindLayer(model, Text(record, 2));
            int aci = (int)Number(record, 62, 7);
            layer.Enabled = aci >= 0;
            layer.Color = Colour(record, System.Math.Abs(aci), new EntityColor(255, 255, 255));
        }

        private static DxfLayer FindLayer(DxfModel model, string name)
        {
            var layer = model.Layers.FirstOrDefault(l => l.Name == name);
            if (layer == null) model.Layers.Add(layer = new DxfLayer(name));
            return layer;
        }

        private static DxfEntity ReadEntity(DxfModel model, string type, List<(int Code, string Value)> record)
        {
            DxfEntity entity;
            switch (type)
            {
                case "LWPOLYLINE":
                    var lw = new DxfLwPolyline();
                    foreach (var (code, value) in record)
                    {
                        // Only the 10 and 20 vertex coordinates are read; bulges (42) and the
                        // closed flag (70) are dropped, while WW.Cad's reader keeps them on the
                        // polyline.
                        if (code == 10) lw.Vertices.Add(new DxfLwPolyline.Vertex { X = Parse(value) });
                        else if (code == 20 && lw.Vertices.Count > 0) lw.Vertices[lw.Vertices.Count - 1].Y = Parse(value);
                    }
                    entity = lw;
                    break;
                case "POLYLINE":
                    // Every POLYLINE becomes a 3D polyline whatever its 70 flags, and the VERTEX
                    // records after it fill it in Read; WW.Cad gives 2D polylines their own type.
                    entity = new DxfPolyline3D();
                    break;
                case "TEXT":
                    entity = new DxfText { Text = Text(record, 1) ?? "", AlignmentPoint1 = Point(record, 10) };
                    break;
                case "MTEXT":
                    string text = string.Concat(record.Where(p => p.Code == 3).Select(p => p.Value)) + Text(record, 1);
                    entity = new DxfMText { Text = text, InsertionPoint = Point(record, 10) };
                    break;
                case "LINE":
                    entity = new DxfLine { Start = Point(record, 10), End = Point(record, 11) };
                    break;
                case "CIRCLE":
                    // The circle is left without its centre (10/20/30) or radius (40), which
                    // WW.Cad's reader fills in.
                    entity = new DxfCircle();
                    break;
                case "HATCH":
                    entity = ReadHatch(record);
                    break;
                default:
                    entity = new DxfOtherEntity();
                    break;
            }
            entity.EntityType = type;
            entity.Layer = FindLayer(model, Text(record, 8) ?? "0");
            entity.Color = Colour(record, (int)Number(record, 62, 256), entity.Layer.Color);
            return entity;
        }

        /// <summary>The boundary paths: a polyline path keeps no edges; in an edge path each code 72
        /// starts an edge, and a line edge (type 1) takes its 10/20 start and 11/21 end.</summary>
        private static DxfHatch ReadHatch(List<(int Code, string Value)> record)
        {
            var hatch = new DxfHatch();
            DxfHatch.BoundaryPath path = null;
            bool edgePath = false;
            DxfHatch.BoundaryPath.LineEdge line = null;
            foreach (var (code, value) in record)
            {
                if (code == 92)
                {
                    hatch.BoundaryPaths.Add(path = new DxfHatch.BoundaryPath());
                    edgePath = ((int)Parse(value) & 2) == 0;
                    line = null;
                }
                else if (code == 75) path = null;
                else if (path == null || !edgePath) continue;
                else if (code == 72)
                {
                    // Edge types other than a line (arc, ellipse, spline) become a bare curve edge
                    // with none of their geometry read, while WW.Cad's reader keeps that geometry.
                    line = Parse(value) == 1 ? new DxfHatch.BoundaryPath.LineEdge() : null;
                    path.Edges.Add(line ?? (DxfHatch.BoundaryPath.Edge)new DxfHatch.BoundaryPath.CurveEdge());
                }
                else if (line == null) continue;
                else if (code == 10) line.Start.X = Parse(value);
                else if (code == 20) line.Start.Y = Parse(value);
                else if (code == 11) line.End.X = Parse(value);
                else if (code == 21) line.End.Y = Parse(value);
            }
            return hatch;
        }

        /// <summary>The true colour (420) if given, else the AutoCAD colour index; 256 is the layer's colour.</summary>
        private static EntityColor Colour(List<(int Code, string Value)> record, int aci, EntityColor byLayer)
        {
            string rgb = Text(record, 420);
            if (rgb != null)
            {
                int v = int.Parse(rgb, CultureInfo.InvariantCulture);
                return new EntityColor((byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            if (aci == 256) return byLayer;
            if (aci <= 0 || aci == 7) return new EntityColor(255, 255, 255);
            byte[][] basic = { null, new byte[] { 255, 0, 0 }, new byte[] { 255, 255, 0 }, new byte[] { 0, 255, 0 }, new byte[] { 0, 255, 255 },
                new byte[] { 0, 0, 255 }, new byte[] { 255, 0, 255 }, null, new byte[] { 128, 128, 128 }, new byte[] { 192, 192, 192 } };
            if (aci < 10) return new EntityColor(basic[aci][0], basic[aci][1], basic[aci][2]);
            if (aci >= 250)
            {
                byte g = (byte)(51 + (aci - 250) * 40.8);
                return new EntityColor(g, g, g);
            }
            // 10-249: 24 hues 15 degrees apart, five brightness steps, each full or half saturated.
            double hue = (aci / 10 - 1) * 15.0, value = new[] { 1.0, 0.65, 0.5, 0.3, 0.15 }[aci % 10 / 2];
            double saturation = aci % 2 == 0 ? 1.0 : 0.5;
            double Channel(double n)
            {
                double k = (n + hue / 60) % 6;
                return value * (1 - saturation * System.Math.Max(0, System.Math.Min(System.Math.Min(k, 4 - k), 1)));
            }
            return new EntityColor((byte)(Channel(5) * 255), (byte)(Channel(3) * 255), (byte)(Channel(1) * 255));
        }

        private static string Text(List<(int Code, string Value)> record, int code) =>
            record.Where(p => p.Code == code).Select(p => p.Value).FirstOrDefault();

        private static double Number(List<(int Code, string Value)> record, int code, double fallback = 0)
        {
            string value = Text(record, code);
            return value == null ? fallback : Parse(value);
        }

        private static double Parse(string value) => double.Parse(value, CultureInfo.InvariantCulture);

        private static Point3D Point(List<(int Code, string Value)> record, int code) =>
            new Point3D { X = Number(record, code), Y = Number(record, code + 10), Z = Number(record, code + 20) };
    }
}
