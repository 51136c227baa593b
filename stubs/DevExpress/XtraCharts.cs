// Stand-in for DevExpress charts (XtraCharts and the report's XRChart), a chart renderer that no
// registry serves here. It keeps the axes, strips, series and their points; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraCharts;

namespace DevExpress.XtraCharts {
	public class Diagram { }

	public abstract class XYDiagram2D : Diagram {
		/// <summary>
		/// The primary Y axis, then the secondary ones.
		/// </summary>
		public abstract List<Axis2D> GetAllAxesY();
	}

	public class XYDiagram : XYDiagram2D {
		public Axis AxisX { get; } = new Axis { Name = "Primary AxisX" };
		public Axis AxisY { get; } = new Axis { Name = "Primary AxisY" };
		public AxisCollection<SecondaryAxisX> SecondaryAxesX { get; } = new AxisCollection<SecondaryAxisX>();
		public AxisCollection<SecondaryAxisY> SecondaryAxesY { get; } = new AxisCollection<SecondaryAxisY>();

		public override List<Axis2D> GetAllAxesY() => new Axis2D[] { AxisY }.Concat(SecondaryAxesY).ToList();
	}

	public class AxisCollection<T> : List<T> where T : Axis2D {
		public T GetAxisByName(string aName) => Find(t => t.Name == aName);
	}

	public class Axis2D {
		public string Name { get; set; } = "";
		public List<Strip> Strips { get; } = new List<Strip>();
		public WholeRange WholeRange { get; } = new WholeRange();
	}

	public class Axis : Axis2D {
		public TitleBase Title { get; } = new TitleBase();
		public List<ConstantLine> ConstantLines { get; } = new List<ConstantLine>();
		public AxisLabel Label { get; } = new AxisLabel();
		public Color Color { get; set; }
	}
	public class SecondaryAxisX : Axis { }
	public class SecondaryAxisY : Axis { }

	public class WholeRange {
		public double MinValue { get; private set; }
		public double MaxValue { get; private set; }

		public void SetMinMaxValues(double aMin, double aMax) {
			MinValue = aMin;
			MaxValue = aMax;
		}
	}

	public class TitleBase {
		public string Text { get; set; } = "";
		public Color TextColor { get; set; }
	}

	public class AxisLabel {
		public Color TextColor { get; set; }
	}

	public class Strip {
		public string LegendText { get; set; } = "";
		public StripLimit MinLimit { get; } = new StripLimit();
		public StripLimit MaxLimit { get; } = new StripLimit();
	}

	public class StripLimit {
		public object AxisValue { get; set; } = 0.0;
		public double Value => Convert.ToDouble(AxisValue);
	}

	public class ConstantLine {
		public TitleBase Title { get; } = new TitleBase();
	}

	public class SeriesPoint {
		public SeriesPoint(object aArgument, double[] aValues) {
			Argument = aArgument;
			Values = aValues;
		}

		public object Argument { get; }
		public double[] Values { get; }
	}

	public class Series {
		public string Name { get; set; } = "";
		public string LegendText { get; set; } = "";
		public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();

		/// <summary>
		/// Replaces the points with one point per item of aDataSource, read from the item's
		/// properties aArgument and aValues.
		/// </summary>
		public void BindToData(object aDataSource, string aArgument, params string[] aValues) {
			Points.Clear();
			foreach (object lItem in (IEnumerable)aDataSource)
				Points.Add(new SeriesPoint(Member(lItem, aArgument), aValues.Select(v => Convert.ToDouble(Member(lItem, v))).ToArray()));
		}

		static object Member(object aItem, string aName) => aItem.GetType().GetProperty(aName).GetValue(aItem, null);
	}

	public class SeriesCollection : List<Series> {
		public Series this[string aName] => Find(t => t.Name == aName);
	}

	public class PaletteEntry {
		public PaletteEntry(Color aColor) {
			Color = aColor;
		}

		public Color Color { get; }
	}
}

namespace DevExpress.XtraReports.UI {
	public class XRChart : XRControl {
		/// <summary>
		/// This fixed list of six colours, reused in turn, is what every chart here gets, whatever
		/// palette the chart is set to. DevExpress takes palette entries from the chart's current
		/// palette.
		/// </summary>
		static readonly Color[] palette = { Color.SteelBlue, Color.IndianRed, Color.OliveDrab, Color.Goldenrod, Color.SlateGray, Color.Orchid };

		public Diagram Diagram { get; set; } = new XYDiagram();
		public SeriesCollection Series { get; } = new SeriesCollection();

		public Series GetSeriesByName(string aName) => Series[aName];

		/// <summary>
		/// aCount entries of a fixed palette, which repeats when it runs out.
		/// </summary>
		public PaletteEntry[] GetPaletteEntries(int aCount) =>
			Enumerable.Range(0, aCount).Select(i => new PaletteEntry(palette[i % palette.Length])).ToArray();
	}
}
