// Stand-in for E2Chart (chart widget): keeps its options and data series; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace E2C {
	public class E2ChartData {
		public List<Series> series = new List<Series>();
		public List<string> categoriesX = new List<string>();

		public class Series {
			public string name;
			public List<float> dataX;
			public List<float> dataY;
		}
	}

	public class E2ChartOptions {
		public PlotOptions plotOptions = new PlotOptions();

		public class PlotOptions {
			public Color[] seriesColors = { Color.white };
		}
	}

	public class E2Chart : MonoBehaviour {
		public E2ChartOptions chartOptions = new E2ChartOptions();
		public E2ChartData chartData = new E2ChartData();

		public void UpdateChart() {
		}
	}
}
