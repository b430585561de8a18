using System;
using System.Collections.Generic;
using System.Linq;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using WW.Cad.IO;
using System.Windows.Media;
using Prism.Mvvm;
using Arction.Wpf.ChartingMVVM.Series3D.PointLine3D;
using Zenrozo.EWS.Client.Common;
using WW.Cad.Base;
using WW.Cad.Drawing;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;
using WW.Math.Geometry;
using WW.Cad.Drawing.GDI;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Axes.Axis2D;
using Arction.Wpf.ChartingMVVM.Axes.Log;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Series2D;
using Arction.Wpf.ChartingMVVM.UserInteractionModifiers;
using Arction.Wpf.ChartingMVVM.UserInteractionModifiers.ObjectMouseDownModifiers;
using Arction.Wpf.ChartingMVVM.Views.View2D;
using Arction.Wpf.ChartingMVVM.Views.View3D.Modifiers;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using ColorConverter = System.Windows.Media.ColorConverter;


namespace Zenrozo.EWS.Client.PageModule.Models
{
    /// <summary>
    /// 绘图ViewModel基类
    /// </summary>
    public class LCPlanModel : BindableBase
    {

        public string CadFilePath { get; set; }
        public LCPlanModel()
        {
            // The path comes from the project config at construction; later edits to the config do
            // not reach an existing instance.
            CadFilePath = global::Zenrozo.EWS.Client.Common.GlobalConfig.ProjectConfig.CadFileName;
        }

        /// <summary>
        /// Reads the DWG and turns every LWPOLYLINE of each enabled layer into a chart line, styled
        /// by layer name.
        /// </summary>
        public  List<PointLineSeries3D> CreateBackgroudByDwg()
        {
            List<PointLineSeries3D> allPl=new List<PointLineSeries3D>();
            
                // Reading happens outside the try, so a missing or unreadable DWG throws to the
                // caller, while errors later in the loop are swallowed.
                DxfModel dxfModel =DwgReader.Read(CadFilePath);

                // Style values are kept between layers: a layer with no matching case reuses the
                // style of the last layer that matched.
                Color color_line = Colors.Black;
                double w = 0.05;
                int noBLines = 0;
                bool is_close =true;
                try
                {
                    foreach (DxfLayer layer in dxfModel.Layers)
                    {
                        switch (layer.Name)
                        {
                            // The station position layer keeps the current style.
                            case "N1100台站位置（实际位置）":
                                break;
                            // Contour lines are drawn open; the other named layers are closed.
                            case "等高线-20":

                                color_line = Color.FromRgb(192, 192, 192);
                                w = 0.1;
                                noBLines = 1;
                                is_close = false;
                                break;
                            case "边界线":

                                color_line = Color.FromRgb(255, 0, 255);
                                w = 0.1;
                                noBLines = 1;
                                is_close = true;
                                break;
                            case "工作面标记":

                                color_line = Colors.LightGray;
                                w = 0.1;
                                noBLines = 1;
                                is_close = true;
                                break;
                            case "断层":
                                color_line = Colors.Red;
                                w = 0.03;
                                noBLines = 1;
                                is_close = true;
                                break;
                            default:

                                break;
                        }
                        // Disabled layers are skipped for drawing but can still change the style
                        // carried to the next layer.
                        if (layer.Enabled)
                        {
                    // Each layer scans every entity in the model, so the work grows with layers
                    // times entities.
                    IEnumerable<DxfEntity> entities = from et in dxfModel.Entities
                                                      where et.Layer.Name == layer.Name
                                                      select et;
                    if (entities != null)
                    {
                        foreach (DxfEntity entity in entities)
                        {

                            if (entity.EntityType == "LWPOLYLINE")
                            {
                                List<SeriesPoint3D> list = new List<SeriesPoint3D>();
                                foreach (DxfLwPolyline.Vertex vertex in (entity as DxfLwPolyline).Vertices)
                                {
                                    // DXF X and Y are shifted by the project base point and
                                    // divided by 1000, e.g. X 1500 with BaseX 500 gives 1.0; the
                                    // drawing plane becomes chart X and Z.
                                    double x = (vertex.X - GlobalConfig.BaseX) / 1000;
                                    double z = (vertex.Y - GlobalConfig.BaseY) / 1000;
                                    // Every vertex is placed at height Y = 50, giving a flat plan.
                                    list.Add(new SeriesPoint3D(x,50, z, color_line));
                                }

                                // The layer name is the tag and the entity text is the title; user
                                // interaction is turned off.
                                PointLineSeries3D point = CreateDxfLwPolyline(layer.Name, entity.ToString(), false, noBLines, w, list.ToArray(), is_close);
                                allPl.Add(point);
                            }

                            if (entity.EntityType == "TEXT")
                            {
                            }
                        }
                    }
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    // Any error ends the whole loop, and the lines built so far are still
                    // returned.
                    System.Console.WriteLine(ex.Message);
                }



                return allPl;


        }

        /// <summary>
        /// Creates a sample list of 3D point line series.
        /// </summary>
        public List<PointLineSeries3D> CreateCadImage3DList()
        {
            List<PointLineSeries3D> image3DList = new List<PointLineSeries3D>();
            image3DList.Add(CreatePointLine3D("i", "cad", (new SeriesPoint3D[]
            {
                new SeriesPoint3D(10d,10,10d),
                new SeriesPoint3D(100d,20,20d),
                new SeriesPoint3D(120d,30,30d),
                new SeriesPoint3D(40d,40,1d),
                new SeriesPoint3D(50d,50,4d),
                new SeriesPoint3D(60d,60,8d)
            }),1,1));
            return image3DList;
        }

        /// <summary>
        /// Builds five fixed polygons with fixed heights, ignoring the CAD file.
        /// </summary>
        internal Polygon3DCollection CreatePolygons()
        {
            List<Polygon3D> polygonsList = new List<Polygon3D>(5);

            Polygon3DCollection collection = new Polygon3DCollection();
            polygonsList.Add(CreatePolygon("Polygon A", Colors.Magenta,
                new Polygon3DPoint[]
                {
                    new Polygon3DPoint(0d, 0),
                    new Polygon3DPoint(0d, 10),
                    new Polygon3DPoint(8d, 10),
                    new Polygon3DPoint(8d, 8),
                    new Polygon3DPoint(4d, 8),
                    new Polygon3DPoint(3d, 7),
                    new Polygon3DPoint(3d, 0)
                },0, 20));

            polygonsList.Add(CreatePolygon("Polygon B", Colors.Orange,
                new Polygon3DPoint[]
                {
                    new Polygon3DPoint(4, 8),
                    new Polygon3DPoint(8, 8),
                    new Polygon3DPoint(8d, 6),
                    new Polygon3DPoint(3d, 6),
                    new Polygon3DPoint(3d, 7)
                },0, 30));
            polygonsList.Add(CreatePolygon("Polygon C", Colors.MistyRose,
                new Polygon3DPoint[]
                {
                    new Polygon3DPoint(3d, 6),
                    new Polygon3DPoint(8d, 6),
                    new Polygon3DPoint(8d, 2),
                    new Polygon3DPoint(5d, 2),
                    new Polygon3DPoint(6, 4),
                    new Polygon3DPoint(3, 4)
                },0, 15));
            polygonsList.Add(CreatePolygon("Polygon D", Colors.CornflowerBlue,
                new Polygon3DPoint[]
                {
                    new Polygon3DPoint(3, 4),
                    new Polygon3DPoint(6, 4),
                    new Polygon3DPoint(5, 2),
                    new Polygon3DPoint(8, 2),
                    new Polygon3DPoint(8d, 0),
                    new Polygon3DPoint(3d, 0)
                }, 0, 25));
            Color tempColor = Colors.Aquamarine;
            // The alpha of 100 makes this polygon partly transparent over the others.
            polygonsList.Add(CreatePolygon("Polygon E", 
                Color.FromArgb(100, tempColor.R, tempColor.G, tempColor.B),
                new Polygon3DPoint[] { new Polygon3DPoint(8, 10), new Polygon3DPoint(6, 7.5), new Polygon3DPoint(7.5, 3), new Polygon3DPoint(10, 4), new Polygon3DPoint(9, 9)
}, 10, 40));

            collection.AddRange(polygonsList);
            return collection;
        }

        /// <summary>
        /// This method creates a polygon
        /// </summary>
        /// <param name="title">title of a chart</param>
        /// <param name="color">Polygon Color</param>
        /// <param name="edgePoints">edgePoints</param>
        /// <param name="minY">polygyon min Y value</param>
        /// <param name="maxY">polygon max Y value</param>
        /// <returns></returns>
        private static Polygon3D CreatePolygon(string title, Color color, Polygon3DPoint[] edgePoints, double minY, double maxY)
        {
            Polygon3D seriesPolygon = new Polygon3D();
            seriesPolygon.Material.DiffuseColor = color;
            seriesPolygon.Material.DiffuseColor = color;
            seriesPolygon.Points = edgePoints;
            seriesPolygon.YMin = minY;
            seriesPolygon.YMax = maxY;
            return seriesPolygon;
        }



        /// <summary>
        /// Creates the point line 3D series in a dataset.
        /// Through methods parameters more control is given to create customized point line 3D series.
        /// </summary>
        /// <param name="title">The title used to describe the series</param>
        /// <param name="tag">associated information in the form of string. .Tag can be used also for other types of series</param>
        /// <param name="seriesPoint3Ds">The points created as part of SeriesPint3D for a perticular point line 3D serie</param>
        /// <param name="lineStyle">different styles to draw a line</param>
        /// <param name="lineWidth">The lineWidth relative to other lines</param>
        /// <returns></returns>

        private static PointLineSeries3D CreatePointLine3D(string title, string tag, SeriesPoint3D[] seriesPoint3Ds, int lineStyle, double lineWidth)
        {
            PointLineSeries3D Pointline3DSeries = new PointLineSeries3D()
            {
                Tag = tag,
                Points = seriesPoint3Ds,
                PointsVisible = true, //Used to set the visibility of points. False means where the line starts and ends will not be visible,
                MultiColorLine = true, //Makes the line properties of each line default as defined in myPalette
                AllowUserInteraction = true, //Makes the series selectable and the properites nodific, else the sereis will be grayed out
            };
            PointLineSeries3D pointline3 = Pointline3DSeries;
            (pointline3 as PointLineSeries3D).LineStyle.LineOptimization = (LineOptimization)lineStyle;
            (pointline3 as PointLineSeries3D).LineStyle.Width = lineWidth;
            (pointline3 as PointLineSeries3D).Points = seriesPoint3Ds;
            return pointline3;
        }

        /// <summary>
        /// Creates the point line 3D series in a dataset.
        /// Through methods parameters more control is given to create customized point line 3D series.
        /// </summary>
        /// <param name="tag">自定义属性</param>
        /// <param name="title">绘图title</param>
        /// <param name="allowUser">是否允许用户修改</param>
        /// <param name="lineStyle">线型</param>
        /// <param name="lineWidth">线宽</param>
        /// <param name="points">直线端点</param>
        /// <param name="closeLine">是否是闭合线</param>
        /// <returns></returns>
        public static PointLineSeries3D CreateDxfLwPolyline(string tag, string title, bool allowUser, int lineStyle, double lineWidth, SeriesPoint3D[] points, bool closeLine)
        {
            PointLineSeries3D Pointline3DSeries = new PointLineSeries3D()
            {
                Tag = tag,
                Title = { Text = title },
                MultiColorLine = true, 
                AllowUserInteraction = allowUser, 
                PointsVisible = false, //Used to set the visibility of points. False means where the line starts and ends will not be visible,
            };
            (Pointline3DSeries as PointLineSeries3D).LineStyle.LineOptimization = (LineOptimization)lineStyle;
            (Pointline3DSeries as PointLineSeries3D).LineStyle.Width = lineWidth;
            (Pointline3DSeries as PointLineSeries3D).Points = points;
            (Pointline3DSeries as PointLineSeries3D).ClosedLine = closeLine;

            return Pointline3DSeries;
        }
    }
}
