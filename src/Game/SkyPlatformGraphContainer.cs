/*
 * Wraps an E2Chart as a single-line history graph. init sets the header and line colour and
 * replaces the series list with one empty series. setupCategoriesForDaysBackwards labels the X
 * axis, and replotChart refills that series from an array and redraws, so it needs init to have
 * run first because it reads series[0].
 */
using System.Collections.Generic;
using UnityEngine;
using E2C;

namespace Game
{
    public class SkyPlatformGraphContainer : MonoBehaviour
    {
        public UIText uiText_header;
        public E2Chart e2chart;

        public void init(string headerText, string dataSeriesName, Color lineColor)
        {
            uiText_header.setText(headerText);
            // Only the first series colour is set, matching the single series that init creates.
            e2chart.chartOptions.plotOptions.seriesColors[0] = lineColor;

            //datas
            E2ChartData.Series series = new E2ChartData.Series();
            series.name = dataSeriesName;
            series.dataY = new List<float>();
            series.dataX = new List<float>();
            e2chart.chartData.series = new List<E2ChartData.Series>();
            e2chart.chartData.series.Add(series);
        }

        /// <summary>
        /// Appends to categoriesX without clearing it first, so calling this twice doubles the
        /// labels.
        /// </summary>
        public void setupCategoriesForDaysBackwards(int dayCount)
        {
            for (int i = 0; i < dayCount; i++)
            {
                // Labels run oldest first and the last one is Today: for dayCount 3 they read D-2,
                // D-1, Today.
                if (i == dayCount - 1)
                {
                    e2chart.chartData.categoriesX.Add(PoMgr._po("CHART_TODAY", "Today"));
                }
                else
                {
                    e2chart.chartData.categoriesX.Add(PoMgr._po("CHART_D_MINUS", "D-{0}", dayCount - (i + 1)));
                }
            }
        }

        public void replotChart(long[] data)
        {
            E2ChartData.Series series = e2chart.chartData.series[0];
            series.dataY.Clear();
            series.dataX.Clear();

            for (int i = 0; i < data.Length; i++)
            {
                // X values are plain indices from 0 to Length-1; each long is converted to float,
                // which stops being exact above 16,777,216.
                series.dataX.Add(i);
                series.dataY.Add(data[i]);
            }

            e2chart.UpdateChart();
        }
    }
}
