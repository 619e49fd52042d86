/*
 * Extends the OxyPlot line series so that each series can choose, through Aliased, what is passed
 * as the aliased flag when its line is drawn. It also updates shared counters in Globals on each
 * construction and render, and sets Globals.RefreshChartBounds on every render.
 */
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FlowInspector3
{
    public class MyLineSeries : LineSeries
    {
        /// <summary>
        /// Scratch list passed to DrawClippedLine. It is created on the first render, sized to that
        /// render's point count, and reused on later renders.
        /// </summary>
        private List<ScreenPoint> outputBuffer;

        public bool Aliased { get; set; } = true;

        public MyLineSeries() : base()
        {
            Globals.LineSeriesCount++;
        }

        protected override void RenderLine(IRenderContext rc, 
                                           OxyRect clippingRect, 
                                           IList<ScreenPoint> pointsToRender)
        {
            string sCallPath = MethodBase.GetCurrentMethod().Name;
            
            //This code was copied directly from the LineSeries class, except for the last parameter
            //in rc.DrawClippedLine(...) is set to a bool variable

            double[] actualDashArray = this.ActualDashArray;

            if (this.outputBuffer == null)
                this.outputBuffer = new List<ScreenPoint>(pointsToRender.Count);

            Globals.LineSeriesRenderCount++;
            Globals.RefreshChartBounds = true;

            // The third argument is the squared minimum segment length, so a MinimumSegmentLength
            // of 2 passes 4. Aliased defaults to true.
            rc.DrawClippedLine(clippingRect, 
                               pointsToRender, 
                               this.MinimumSegmentLength * MinimumSegmentLength,
                               this.GetSelectableColor(this.ActualColor),
                               this.StrokeThickness, 
                               actualDashArray, 
                               this.LineJoin,
                               Aliased, 
                               this.outputBuffer);
        }
    }
}
