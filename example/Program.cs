// The example: the host program's part, in short. It derives two reports from BaseReport, prints
// one and writes what printed, feeds a summary to a visualizer that writes what it gets, and
// outlines a drill string. The preview (ReportViewer) is WPF, which does not run here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using CalcLibrary.WellDesign;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Reporting.Subreports;
using SimulatorModel;

namespace Reporting.Example {
	/// <summary>
	/// A report over a project: a detail band with a label, a table cell and a chart, and the
	/// project's rig as a child report.
	/// </summary>
	public class WellReport : BaseReport {
		/// <summary>
		/// InitializeComponent runs first, so the label, cell and chart carrying the "rep:" and
		/// "sm:" keys and {unit} placeholders already exist when InitializeEvents is called. The
		/// tests expect those texts to be filled in at print with the unit current then; printing
		/// in feet gives "Drilling report, ft".
		/// </summary>
		public WellReport() {
			InitializeComponent();
			InitializeEvents();
		}

		public XRChart Chart => chart;
		/// <summary>
		/// This cast works only once the host has put a Project into the ObjectDataSource. Until
		/// then DataSource holds typeof(Project), a Type, and the cast throws InvalidCastException.
		/// It is read in BeforePrint and in the Rig node's selector, so CreateDocument must come
		/// after the data source is set, as in Main.
		/// </summary>
		Project Project => (Project)((ObjectDataSource)DataSource).DataSource;

		/// <summary>
		/// Texts carry keys and placeholders rather than final words. "rep:" names a property of
		/// Reporting.Properties.Resources, "sm:" one of SimulatorModel.Properties.Resources, and
		/// {Length}, {Temperature} or {Pressure} stands for a unit symbol. The tests expect the
		/// cell to print "Sea water: degC". DataSource set to typeof(Project) names the type the
		/// report applies to; the tests expect an exact match, so a subclass of Project is refused.
		/// </summary>
		void InitializeComponent() {
			label = new XRLabel { Text = "rep:Title, {Length}", Bookmark = "rep:Title" };
			cell = new XRTableCell { Text = "sm:Water: {Temperature}" };
			chart = new XRChart();
			XYDiagram lDiagram = (XYDiagram)chart.Diagram;
			lDiagram.AxisX.Title.Text = "Temperature, {Temperature}";
			lDiagram.AxisY.Title.Text = "rep:Title, {Length}";
			lDiagram.AxisY.Strips.Add(strip = new Strip { LegendText = "sm:Water" });
			lDiagram.AxisY.ConstantLines.Add(new ConstantLine { Title = { Text = "sm:Air" } });
			lDiagram.SecondaryAxesY.Add(new SecondaryAxisY { Name = "Pore", Title = { Text = "Pore pressure, {Pressure}" } });
			chart.Series.Add(new Series { Name = "Temperature", LegendText = "sm:Water" });
			chart.Series.Add(new Series { Name = "Pore" });
			detail = new DetailBand { Name = "detail" };
			detail.Controls.AddRange(new XRControl[] { label, cell, chart });
			Bands.Add(detail);
			DataSource = new ObjectDataSource { DataSource = typeof(Project) };
			BeforePrint += WellReport_BeforePrint;
		}

		/// <summary>
		/// Runs on each CreateDocument, when Project holds the real data. The temperature area is
		/// stepped from a base of 0. By the pattern the tests expect, the profile (0;20), (200;30)
		/// becomes the points (0;20) (0;20) (0;30) (200;30), each value holding from the previous
		/// depth down to its own.
		/// </summary>
		void WellReport_BeforePrint(object sender, PrintEventArgs e) {
			chart.BindAreaSeries("Temperature", Project.TemperatureProfile, 0, t => t._TVD, t => t._Temperature);
			chart.BindSeries("Pore", Project.PorePressureProfile, "_TVD", "_EqDensity");
			// Sea floor (80) and air gap (25) are passed in reverse order. The tests still expect
			// the strip's limits to be 25 to 80, so the sea-water band spans the water below the
			// air gap.
			strip.SetMinMaxLimit(Project.Rig._RKBDepth, Project.Rig._AirGap);
			// Afterwards the tests expect the primary Y axis's whole range to run from 0 to 80,
			// reaching the strip's deeper limit.
			chart.GetAxisY("Primary AxisY").MakeStripsVisible();
			// Gives the secondary axis "Pore" (its line, title and labels) the palette colour of
			// the series "Pore". The tests expect that colour to differ from the one for
			// "Temperature".
			chart.MatchColor("Pore", "Pore");
		}

		/// <summary>
		/// The Summary node stands for the detail band. The Rig node prints a RigReport over the
		/// project's rig after it, with its bookmark under "Drilling report", the printed form of
		/// the label's "rep:Title" bookmark. The tests expect the child on page 2, its bookmark at
		/// the top level when Summary is hidden, and no second page when Rig is hidden.
		/// </summary>
		protected override void InitializeNodes() {
			Nodes.Add(new DetailNode("Summary", detail));
			Nodes.Add(new AddReportNode<WellReport, RigReport>("Rig", this, "Drilling report", r => r.Project.Rig));
		}

		private XRLabel label;
		private XRTableCell cell;
		private XRChart chart;
		private Strip strip;
		private DetailBand detail;
	}

	/// <summary>
	/// A child report over a rig.
	/// </summary>
	public class RigReport : BaseReport {
		public RigReport() {
			InitializeComponent();
			InitializeEvents();
		}

		/// <summary>
		/// The text is built at print, when DataSource holds the Rig rather than typeof(Rig).
		/// AirGap is already in display units, and {Length} is left for the unit symbol; the tests
		/// expect "Air gap 25 m".
		/// </summary>
		void InitializeComponent() {
			label = new XRLabel();
			DetailBand lDetail = new DetailBand();
			lDetail.Controls.Add(label);
			Bands.Add(lDetail);
			DataSource = new ObjectDataSource { DataSource = typeof(Rig) };
			BeforePrint += (s, e) => label.Text = "Air gap " + ((Rig)((ObjectDataSource)DataSource).DataSource).AirGap + " {Length}";
		}

		private XRLabel label;
	}

	/// <summary>
	/// Implements ISummaryVisualizer by writing each list it is handed to the console, one line per
	/// item.
	/// </summary>
	public class Program : ISummaryVisualizer {
		/// <summary>
		/// An offshore rig with an air gap of 25 and the sea floor at 80. At hole depth 250 the
		/// tests expect the summary to add Air 0-25 and Sea water 25-80 above the strata, and to
		/// drop Shale, which starts at 300.
		/// </summary>
		public static Project MakeProject() => new Project {
			Rig = new Rig { _AirGap = 25, _RKBDepth = 80, _RigType = new RigType { Location = RigLocation.Offshore } },
			Lithology = {
				new Stratum { _Top = 80, _Bottom = 100, _Rock = new Rock { Name = "Clay" } },
				new Stratum { _Top = 100, _Bottom = 300, _Rock = new Rock { Name = "Sandstone" } },
				new Stratum { _Top = 300, _Bottom = 500, _Rock = new Rock { Name = "Shale" } }
			},
			DrillingProcess = new DrillingProcess(),
			WellConstruction = {
				new WellDetail { DetailType = WCDetailType.Pipe, Top = 0, Bottom = 100, ID = 0.3 },
				new WellDetail { DetailType = WCDetailType.CementPlug, Top = 90, Bottom = 100 },
				new WellDetail { DetailType = WCDetailType.Pipe, Top = 0, Bottom = 400, ID = 0.2 }
			},
			TemperatureProfile = { new TemperaturePoint { _TVD = 0, _Temperature = 20 }, new TemperaturePoint { _TVD = 200, _Temperature = 30 } },
			MudInHole = { new FluidProperties { MudWeight = 1.2 } },
			PorePressureProfile = { new PressurePoint { _TVD = 0, _EqDensity = 1.0 }, new PressurePoint { _TVD = 200, _EqDensity = 1.1 } },
			FracturePressureProfile = { new PressurePoint { _TVD = 0, _EqDensity = 1.5 }, new PressurePoint { _TVD = 200, _EqDensity = 1.8 } }
		};

		/// <summary>
		/// Listed from surface to bit. The first section has no length and fills whatever is left
		/// up to surface. Over a 250 hole, the 100 of collar sits at 150-250 and the drill pipe at
		/// 0-150.
		/// </summary>
		public static List<PipeSection> MakeDrillString() => new List<PipeSection> {
			new PipeSection { _Pipe = new Pipe { OD = 5, ID = 4.25, _PipeType = new PipeType { Name = "Drill pipe" } } },
			new PipeSection { Length = 100, _Pipe = new Pipe { OD = 6.5, ID = 2.75, _PipeType = new PipeType { Name = "Drill collar" } } }
		};

		static void Main() {
			Project lProject = MakeProject();
			WellReport lReport = new WellReport();
			Console.WriteLine("Styles: " + string.Join(", ", lReport.StyleSheet.Select(t => t.Name)));
			Console.WriteLine("WellReport applies to a project: " + lReport.IsApplicableToObject(lProject) +
				"; reports of the library itself that apply: " + BaseReport.GetApplicableReports(lProject).Count());
			// As ReportViewer.Execute(type, data) does before the preview.
			((ObjectDataSource)lReport.DataSource).DataSource = lProject;
			Console.WriteLine("Nodes: " + string.Join(", ", lReport.Nodes.Select(t => t.Text)));
			// By the tests, page 1 holds the detail band's texts and page 2 the appended rig
			// report.
			lReport.CreateDocument();
			for (int i = 0; i < lReport.Pages.Count; i++)
				Console.WriteLine($"Page {i + 1}: " + string.Join(" | ", lReport.Pages[i].Texts));
			WriteBookmarks(lReport, lReport.BookmarkNodes, "Bookmark ");
			XYDiagram lDiagram = (XYDiagram)lReport.Chart.Diagram;
			Console.WriteLine("Chart: " + string.Join(" | ", lDiagram.AxisX.Title.Text, lDiagram.AxisY.Title.Text,
				lDiagram.SecondaryAxesY[0].Title.Text, lDiagram.AxisY.Strips[0].LegendText, lDiagram.AxisY.ConstantLines[0].Title.Text,
				lReport.Chart.Series[0].LegendText));
			Console.WriteLine("Temperature steps: " + string.Join(" ", lReport.Chart.Series[0].Points.Select(t => $"({t.Argument};{t.Values[0]})")) +
				$", depth axis {lDiagram.AxisY.WholeRange.MinValue} to {lDiagram.AxisY.WholeRange.MaxValue}, pore axis colour {lDiagram.SecondaryAxesY[0].Color.Name}");
			Bitmap lImage = new Bitmap(1, 1);
			lImage.SetPixel(0, 0, Color.Red);
			// An alpha of 255 scaled to 40 % gives 102; the colour channels stay as they were.
			Console.WriteLine("Alpha of a red pixel at 40 %: " + ((Bitmap)BaseReport.SetTransparency(lImage, 40)).GetPixel(0, 0).A);

			// The drill string is written into the adapter's PipeSections before Update, so the
			// list is already filled when Update hands it to AddPipeSections.
			SummaryAdapter lAdapter = new SummaryAdapter(new Program()) { Project = lProject, _HoleDepth = 250 };
			HoleElement.Write(MakeDrillString(), lAdapter.PipeSections, lAdapter._HoleDepth);
			lAdapter.Update();
		}

		static void WriteBookmarks(XtraReport aReport, IEnumerable<BookmarkNode> aNodes, string aIndent) {
			foreach (BookmarkNode lNode in aNodes) {
				// IndexOf gives -1 for a page that is not in the report, which would print as page
				// 0.
				Console.WriteLine($"{aIndent}{lNode.Text} (page {aReport.Pages.IndexOf(lNode.Page) + 1})");
				WriteBookmarks(aReport, lNode.Nodes, aIndent + "  ");
			}
		}

		static void Write(string aTitle, IEnumerable<string> aLines) => Console.WriteLine(aTitle + ":\n   " + string.Join("\n   ", aLines));

		public void AddLithology(List<Stratum> aData) => Write("Lithology", aData.Select(t => $"{t.Rock.Name} {t._Top}-{t._Bottom}"));
		public void AddDetails(List<WCDetail> aData) => Write("Details", aData.Select(t => $"{t.Name} {t.TopMD}-{t.Bottom}"));
		public void AddOpenHole(List<KeyValuePair<double, double>> aData) => Write("Open hole (depth: radius)", aData.Select(t => $"{t.Key}: {t.Value}"));
		public void AddPipeSections(BindingList<HoleElement> aData) =>
			Write("Drill string (depth: OD x ID)", aData.Select(t => $"{t.Depth}: {t.OD} x {t.ID} {t.Name_P}{t.Name_N}"));
		public void AddDataByDepth(BindingList<DepthData> aData) =>
			Write("By depth", aData.Select(t => $"MD {t.MD}: inclination {t.Inclination}, temperature {t.Temperature}, mud {t.MudWeight}, pore {t.PoreEqDensity}, fracture {t.FractureEqDensity}"));
	}
}
