/*
 * Checks the example reports, the summary adapter and the drill-string outline against the project
 * and drill string built by Program. After CreateDocument the tests read the printed texts from
 * Pages, the bookmarks from BookmarkNodes, and the chart's state back from its axes and series.
 * Summary tests go through Update, which builds a SummaryAdapter over a Recorder that keeps the
 * last list each Add method received. The length unit lives in the static UnitSystem.Current,
 * which InFeet swaps and restores. Every test that prints or summarizes therefore depends on no
 * other test having it switched at the same time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using EFCore;
using Reporting.Example;
using Reporting.Subreports;
using SimulatorModel;
using Xunit;

namespace Reporting.Tests {
	/// <summary>
	/// One class, so that the tests that switch a display unit run one at a time.
	/// </summary>
	public class ReportingTests {
		/// <summary>
		/// Keeps references to what SummaryAdapter hands on, so each test inspects the very lists a
		/// visualizer would show.
		/// </summary>
		class Recorder : ISummaryVisualizer {
			public List<Stratum> Lithology;
			public List<WCDetail> Details;
			public List<KeyValuePair<double, double>> OpenHole;
			public BindingList<HoleElement> PipeSections;
			public BindingList<DepthData> Rows;
			public void AddLithology(List<Stratum> aData) => Lithology = aData;
			public void AddDetails(List<WCDetail> aData) => Details = aData;
			public void AddOpenHole(List<KeyValuePair<double, double>> aData) => OpenHole = aData;
			public void AddPipeSections(BindingList<HoleElement> aData) => PipeSections = aData;
			public void AddDataByDepth(BindingList<DepthData> aData) => Rows = aData;
		}

		/// <summary>
		/// Shows that a report applies only to the exact type of its data source, not to
		/// subclasses.
		/// </summary>
		class DerivedProject : Project { }

		/// <summary>
		/// A report over the example project, as ReportViewer.Execute(type, data) hands it in.
		/// </summary>
		static WellReport NewReport() {
			WellReport lReport = new WellReport();
			((ObjectDataSource)lReport.DataSource).DataSource = Program.MakeProject();
			return lReport;
		}

		/// <summary>
		/// aUpdate picks which update step runs (all of them or a single one), so a test can check
		/// one list on its own.
		/// </summary>
		static Recorder Update(Project aProject, double aHoleDepth, Action<SummaryAdapter> aUpdate) {
			Recorder lRecorder = new Recorder();
			aUpdate(new SummaryAdapter(lRecorder) { Project = aProject, _HoleDepth = aHoleDepth });
			return lRecorder;
		}

		/// <summary>
		/// 3.28084 is feet per metre, the factor from source metres to display feet. The finally
		/// restores metres even when the action throws, since UnitSystem.Current is static and
		/// shared by every test.
		/// </summary>
		static void InFeet(Action aAction) {
			Unit lMetres = UnitSystem.Current[UnitParameter.Length];
			UnitSystem.Current[UnitParameter.Length] = new Unit("ft", 3.28084);
			try {
				aAction();
			}
			finally {
				UnitSystem.Current[UnitParameter.Length] = lMetres;
			}
		}

		[Fact]
		public void NewReportHoldsTheNineHouseStyles() {
			Assert.Equal(new[] { "Header1", "Header2", "Header3", "Caption", "IndentCaption", "TableValue", "ColumnHeader", "OddTableValue", "RunningTitle" },
				new WellReport().StyleSheet.Select(t => t.Name));
		}

		[Fact]
		public void TextsTakeTheResourceAndTheUnitCurrentAtPrint() {
			WellReport lReport = NewReport();
			InFeet(() => lReport.CreateDocument());
			// Printed inside InFeet, so {Length} became "ft" while {Temperature} kept "degC".
			Assert.Equal(new[] { "Drilling report, ft", "Sea water: degC" }, lReport.Pages.Single().Texts);
			Assert.Equal("Drilling report", lReport.BookmarkNodes.Single().Text);
			List<string> lSet = new List<string>();
			// Called after InFeet has restored metres, so {Length} gives "m"; the unknown {x} is
			// left as it is.
			lReport.SetMeasureUnit("Pressure, {Pressure} at {Length} {x}", lSet.Add);
			Assert.Equal(new[] { "Pressure, bar at m {x}" }, lSet);
		}

		[Fact]
		public void LocalizeLeavesUnknownKeysAndDropsOnlyTheKeyOfAnUnknownProperty() {
			List<string> lSet = new List<string>();
			WellReport lReport = new WellReport();
			// By the expected list, an unknown prefix calls no setter at all, an unknown "rep:"
			// property only loses its key, and "sm:Air" becomes "Air".
			lReport.Localize("xx:Title, m", lSet.Add);
			lReport.Localize("rep:Nothing, m", lSet.Add);
			lReport.Localize("sm:Air", lSet.Add);
			Assert.Equal(new[] { "Nothing, m", "Air" }, lSet);
		}

		[Fact]
		public void ChartTextsAreLocalizedAndUnitFilledAtPrint() {
			WellReport lReport = NewReport();
			lReport.CreateDocument();
			XYDiagram lDiagram = (XYDiagram)lReport.Chart.Diagram;
			Assert.Equal("Temperature, degC", lDiagram.AxisX.Title.Text);
			Assert.Equal("Drilling report, m", lDiagram.AxisY.Title.Text);
			Assert.Equal("Pore pressure, bar", lDiagram.SecondaryAxesY[0].Title.Text);
			Assert.Equal("Sea water", lDiagram.AxisY.Strips[0].LegendText);
			Assert.Equal("Air", lDiagram.AxisY.ConstantLines[0].Title.Text);
			Assert.Equal("Sea water", lReport.Chart.Series[0].LegendText);
		}

		[Fact]
		public void ChartHelpersBindLimitAndColour() {
			WellReport lReport = NewReport();
			lReport.CreateDocument();
			XRChart lChart = lReport.Chart;
			Assert.Equal(new object[] { 0.0, 200.0 }, lChart.Series["Pore"].Points.Select(t => t.Argument));
			Assert.Equal(new[] { 1.0, 1.1 }, lChart.Series["Pore"].Points.Select(t => t.Values[0]));
			// SetMinMaxLimit was given the bounds reversed (80, 25).
			Strip lStrip = lChart.GetAxisY("Primary AxisY").Strips[0];
			Assert.Equal(new[] { 25.0, 80.0 }, new[] { lStrip.MinLimit.Value, lStrip.MaxLimit.Value });
			WholeRange lRange = lChart.GetAxisY("Primary AxisY").WholeRange;
			// The whole range runs from 0 to the strip's deeper limit, 80.
			Assert.Equal(new[] { 0.0, 80.0 }, new[] { lRange.MinValue, lRange.MaxValue });
			SecondaryAxisY lAxis = (SecondaryAxisY)lChart.GetAxisY("Pore");
			Color lColor = lChart.GetPaletteColor("Pore");
			Assert.NotEqual(lChart.GetPaletteColor("Temperature"), lColor);
			// The axis line, title and labels all take the series' palette colour.
			Assert.Equal(new[] { lColor, lColor, lColor }, new[] { lAxis.Color, lAxis.Title.TextColor, lAxis.Label.TextColor });
		}

		[Fact]
		public void AreaSeriesStepsAndAnEmptySourceLeavesTheSeries() {
			XRChart lChart = new XRChart();
			lChart.Series.Add(new Series { Name = "Area" });
			// From the base 0, each pair adds (previous key; value) and (key; value): (0;2) (5;2),
			// then (5;3) (8;3).
			lChart.BindAreaSeries("Area", new[] { new KeyValuePair<double, double>(5, 2), new KeyValuePair<double, double>(8, 3) }, 0, t => t.Key, t => t.Value);
			// An empty source must leave those four points in place rather than clear them.
			lChart.BindAreaSeries("Area", new KeyValuePair<double, double>[0], 0, t => t.Key, t => t.Value);
			Assert.Equal(new object[] { 0.0, 5.0, 5.0, 8.0 }, lChart.Series["Area"].Points.Select(t => t.Argument));
			Assert.Equal(new[] { 2.0, 2.0, 3.0, 3.0 }, lChart.Series["Area"].Points.Select(t => t.Values[0]));
		}

		[Fact]
		public void SetTransparencyScalesTheAlpha() {
			Bitmap lImage = new Bitmap(1, 1);
			lImage.SetPixel(0, 0, Color.Red);
			Color lPixel = ((Bitmap)BaseReport.SetTransparency(lImage, 40)).GetPixel(0, 0);
			// Red has alpha 255, and 40 % of it is 102; red and green stay at 255 and 0.
			Assert.Equal(new[] { 102, 255, 0 }, new int[] { lPixel.A, lPixel.R, lPixel.G });
		}

		[Fact]
		public void ReportsApplyToTheExactTypeOfTheirSource() {
			Assert.True(new WellReport().IsApplicableToObject(new Project()));
			Assert.False(new WellReport().IsApplicableToObject(new DerivedProject()));
			Assert.False(new RigReport().IsApplicableToObject(new Project()));
			// The library holds no report of its own, and its types load under Mono.
			Assert.Empty(BaseReport.GetApplicableReports(new Project()));
		}

		[Fact]
		public void ChildReportIsAppendedUnderTheParentBookmark() {
			WellReport lReport = NewReport();
			Assert.Equal(new[] { "Summary", "Rig" }, lReport.Nodes.Select(t => t.Text));
			lReport.CreateDocument();
			// The rig report lands on a second page, appended after the one-page document, with
			// its air gap of 25 shown in metres.
			Assert.Equal(new[] { "Air gap 25 m" }, lReport.Pages[1].Texts);
			// The child sits under the one top-level bookmark, "Drilling report".
			DevExpress.XtraPrinting.BookmarkNode lChild = lReport.BookmarkNodes.Single().Nodes.Single();
			Assert.Equal("Rig", lChild.Text);
			Assert.Same(lReport.Pages[1], lChild.Page);
		}

		[Fact]
		public void HiddenNodesSkipTheirPartsAtPrint() {
			WellReport lReport = NewReport();
			// Hiding Summary skips the detail band, so its texts and its bookmark are missing from
			// page 1.
			lReport.Nodes[0].Visible = false;
			lReport.CreateDocument();
			Assert.Empty(lReport.Pages[0].Texts);
			// With the parent bookmark skipped, the child's bookmark stands at the top level.
			Assert.Equal("Rig", lReport.BookmarkNodes.Single().Text);

			lReport.Nodes[0].Visible = true;
			lReport.Nodes[1].Visible = false;
			lReport.CreateDocument();
			// With Rig hidden, no child page is appended.
			Assert.Single(lReport.Pages);
			Assert.Empty(lReport.BookmarkNodes.Single().Nodes);
		}

		[Fact]
		public void SummaryHandsTheProjectToTheVisualizer() {
			Recorder lRecorder = Update(Program.MakeProject(), 250, a => a.Update());
			// Offshore: air down to the air gap (25), sea water down to the sea floor (80), then
			// the strata. Shale, which starts below the 250 hole depth, is left out.
			Assert.Equal(new[] { "Air 0-25", "Sea water 25-80", "Clay 80-100", "Sandstone 100-300" }, lRecorder.Lithology.Select(t => $"{t.Rock.Name} {t._Top}-{t._Bottom}"));
			// The casings do not appear among the details; only the cement plug does.
			Assert.Equal(new[] { "Cement plug" }, lRecorder.Details.Select(t => t.Name));
			// Radii are half the casing IDs, so 0.3 gives 0.15 and 0.2 gives 0.1. The last point,
			// at hole depth 250, has radius 0.
			Assert.Equal(new[] { 0.15, 0.1, 0 }, lRecorder.OpenHole.Select(t => t.Value));
			Assert.Equal(new[] { 0.0, 0, 250 }, lRecorder.OpenHole.Select(t => t.Key));
			Assert.NotNull(lRecorder.PipeSections);
			// Rows fall every 50 from 0 to 250. Temperature interpolates from 20 to 30 over 0-200,
			// 2.5 per row, and is null at 250, past the profile's last point.
			Assert.Equal(new double?[] { 20, 22.5, 25, 27.5, 30, null }, lRecorder.Rows.Select(t => t.Temperature));
			// Pore density rises from 1.0 to 1.1 over 0-200, 0.025 per row, and stays at 1.1 at
			// 250. Rounding absorbs the floating-point error of the interpolation.
			Assert.Equal(new[] { 1.0, 1.025, 1.05, 1.075, 1.1, 1.1 }, lRecorder.Rows.Select(t => Math.Round(t.PoreEqDensity, 3)));
			Assert.All(lRecorder.Rows, t => Assert.Equal(1.2, t.MudWeight));
		}

		[Fact]
		public void LithologyOnshoreHasNoWater() {
			Project lProject = Program.MakeProject();
			lProject.Rig._RigType.Location = RigLocation.Onshore;
			// Onshore, no sea-water layer is put between the air and the strata.
			Assert.Equal(new[] { "Air", "Clay", "Sandstone" }, Update(lProject, 250, a => a.UpdateLithology()).Lithology.Select(t => t.Rock.Name));
		}

		[Fact]
		public void WellConstructionWithNoCasingsHasNoOpenHole() {
			Project lProject = Program.MakeProject();
			lProject.WellConstruction.RemoveAll(t => t.DetailType == CalcLibrary.WellDesign.WCDetailType.Pipe);
			Recorder lRecorder = Update(lProject, 250, a => a.UpdateWC());
			Assert.Equal(new[] { "Cement plug" }, lRecorder.Details.Select(t => t.Name));
			// Without casings the open-hole list is empty, not a single point at the hole depth.
			Assert.Empty(lRecorder.OpenHole);
		}

		[Fact]
		public void DepthRowsFallEveryFiftyDisplayUnits() {
			// At 120 m the rows fall at 0, 50 and 100, plus one at the hole depth itself.
			Assert.Equal(new[] { 0.0, 50, 100, 120 }, Update(Program.MakeProject(), 120, a => a.UpdateDataByDepth()).Rows.Select(t => t.MD));
			// 120 m is 393.7 ft: rows at 0, 50 ... 350 ft and at the hole depth.
			InFeet(() => Assert.Equal(9, Update(Program.MakeProject(), 120, a => a.UpdateDataByDepth()).Rows.Count));
		}

		[Fact]
		public void DrillStringOutlineRunsFromSurfaceToTheBit() {
			BindingList<HoleElement> lOutline = new BindingList<HoleElement>();
			HoleElement.Write(Program.MakeDrillString(), lOutline, 250);
			// Each section gives two points, its top and its bottom. The 100 of collar fills
			// 150-250 above the bit, and the zero-length drill pipe fills from 150 up to surface.
			Assert.Equal(new[] { 0.0, 150, 150, 250 }, lOutline.Select(t => t.Depth));
			Assert.Equal(new[] { 5.0, 5, 6.5, 6.5 }, lOutline.Select(t => t.OD));
			// The pipe's bottom point carries its label in Name_N and the collar's bottom point in
			// Name_P, each written as "type - OD x ID".
			Assert.Equal("Drill pipe - 5 x 4.25", lOutline[1].Name_N);
			Assert.Equal("Drill collar - 6.5 x 2.75", lOutline[3].Name_P);
		}

		[Fact]
		public void DrillStringSkipsEmptySectionsAndStopsAtSurface() {
			List<PipeSection> lSections = Program.MakeDrillString();
			// A zero-length section with the collar's pipe is put in the middle, and the first
			// section is given a length of 10.
			lSections.Insert(1, new PipeSection { _Pipe = lSections[1]._Pipe });
			lSections[0].Length = 10;
			BindingList<HoleElement> lOutline = new BindingList<HoleElement>();
			HoleElement.Write(lSections, lOutline, 250);
			// The zero-length middle section is skipped, and the first fills up to surface.
			Assert.Equal(new[] { 0.0, 150, 150, 250 }, lOutline.Select(t => t.Depth));
			lSections[2].Length = 300;
			HoleElement.Write(lSections, lOutline, 250);
			// A 300 collar is longer than the 250 hole, so it alone fills 0-250 and the drill pipe
			// above it is dropped.
			Assert.Equal(new[] { 0.0, 250 }, lOutline.Select(t => t.Depth));
		}
	}
}
