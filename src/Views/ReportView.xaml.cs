/*
 * Hosts a plan canvas that the user pans by dragging with the left mouse button. The constructor
 * gives canvasPlan a render transform, a doubled scale followed by a translation seeded from the
 * configured plan offsets, and reapplies that same object whenever an UpdateCanvasChildrenMessage
 * arrives. Mouse-down records the start point and captures the mouse, each move adds its delta to
 * the translation, and mouse-up ends the drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Prism.Events;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.IBLL;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// ReportView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportView : UserControl
    {

        /// <summary>
        /// Child order matters: index 0 is the scale and index 1 the translation that the move
        /// handler casts and edits.
        /// </summary>
        public TransformGroup transGroup;
        private Point _downPoint = new Point(0, 0);

        private bool _isMoving = false;
        private Point previousMousePoint;

        private IEventAggregator ea;

        public ReportView(IEventAggregator ea)
        {
            InitializeComponent();

            transGroup = new TransformGroup();
            transGroup.Children.Add(new ScaleTransform(2, 2));
            transGroup.Children.Add(new TranslateTransform(GlobalConfig.DailyReportPlanOffX, GlobalConfig.DailyReportPlanOffY));
            this.canvasPlan.RenderTransform = transGroup;
            this.ea = ea;
            this.ea.GetEvent<UpdateCanvasChildrenMessage>().Subscribe((u) =>
            {
                // Reassigns the shared group instead of a new one, so offsets built up by dragging
                // are kept.
                this.canvasPlan.RenderTransform =transGroup;
            });
        }

        private void canvasMain_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._isMoving)
            {
                Point position = e.GetPosition(sender as Grid);

                TranslateTransform transform = transGroup.Children[1] as TranslateTransform;

                DoImageMove(transform, position);
                e.Handled = true;
            }
        }

        private void DoImageMove(TranslateTransform transform, Point position)
        {
            // Scale comes before translation in the group, so this offset is in unscaled units: a
            // 10-pixel drag moves the plan 10 pixels.
            transform.X += (position.X - this.previousMousePoint.X);
            transform.Y += (position.Y - this.previousMousePoint.Y);
            this.previousMousePoint = position;
        }


        private void canvasMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _downPoint = e.GetPosition(sender as Grid);
            previousMousePoint = _downPoint;
            this._isMoving = true;
            (sender as Grid).CaptureMouse();
            e.Handled = true;
        }

        private void canvasMain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this._isMoving = false;
            (sender as Grid).ReleaseMouseCapture();
            e.Handled = true;
        }

        private void canvasMain_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void canvasMain_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
