/*
 * Provides a base for DevExpress reports that registers shared styles, rewrites control text at
 * setup and print time, and finds the reports that fit a given object. InitializeEvents scans the
 * report's own non-public control fields. It localizes "prefix:Name" text from resource classes
 * and hooks BeforePrint, where HandleText_BeforePrint swaps {Name} unit placeholders for current
 * unit symbols. It must run after those fields hold controls, since it reads their Text. ChartExt
 * adds chart binding and colouring helpers, and ReportNode/DetailNode form a tree whose Visible
 * flag cancels band printing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using DevExpress.XtraReports.UI;
using System.Linq;
using DevExpress.XtraPrinting;
using System.Drawing.Printing;
using SimulatorModel;
using DevExpress.DataAccess.ObjectBinding;
using System.Drawing.Imaging;
using EFCore;
using DevExpress.XtraCharts;

namespace Reporting {
  public class BaseReport : XtraReport {

    /// <summary>
    /// Shared palette for the style sheet; Color is a struct, so changing these fields later does
    /// not alter styles already built by a constructor.
    /// </summary>
    public static Color Color1 = Color.FromArgb(226, 200, 144);
    public static Color Color2 = Color.FromArgb(185, 195, 205);
    public static Color Color3 = Color.FromArgb(167, 168, 161);
    public static Color Color4 = Color.FromArgb(237, 228, 210);
    public static Color Color5 = Color.FromArgb(249, 244, 241);

    /// <summary>
    /// The list is assigned before InitializeNodes runs, so an override can read Nodes inside
    /// InitializeNodes without recursing into this getter.
    /// </summary>
    public List<ReportNode> Nodes {
      get {
        if (nodes == null) {
          nodes = new List<ReportNode>();
          InitializeNodes();
        }
        return nodes;
      }
    }
    protected virtual void InitializeNodes() {
    }

    public BaseReport() {
      // Adds nine named styles; TableValue and OddTableValue differ only in background (Color3
      // versus Color2), for alternating rows.
      this.StyleSheet.AddRange(
        new XRControlStyle {
          Name = "Header1",
          Font = new Font("Times New Roman", 15.25f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, ((byte)(204))),
          BackColor = Color1,
          ForeColor = Color3,
          BorderColor = Color4,
          TextAlignment = TextAlignment.TopCenter
        },
          new XRControlStyle {
            Name = "Header2",
            Font = new Font("Times New Roman", 14.75f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, ((byte)(204))),
            ForeColor = Color3,
            Padding = new PaddingInfo(10, 0, 0, 0, 100f),
            BorderColor = Color3
          },
          new XRControlStyle {
            Name = "Header3",
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, ((byte)(204))),
          },
          new XRControlStyle {
            Name = "Caption",
            BackColor = Color1,
            BorderColor = Color4,
            ForeColor = Color.White,
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, ((byte)(204))),
            Padding = new PaddingInfo(5, 0, 0, 0, 100),
            TextAlignment = TextAlignment.MiddleLeft
          },
          new XRControlStyle {
            Name = "IndentCaption",
            BackColor = Color2,
            BorderColor = Color4,
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)(204)),
            ForeColor = Color.White,
            Padding = new PaddingInfo(20, 0, 0, 0, 100f),
            TextAlignment = TextAlignment.MiddleLeft
          },
          new XRControlStyle {
            Name = "TableValue",
            BackColor = Color3,
            BorderColor = Color4,
            Padding = new PaddingInfo(0, 10, 0, 0, 100),
            ForeColor = Color.White,
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204))),
            TextAlignment = TextAlignment.MiddleRight
          },
          new XRControlStyle {
            Name = "ColumnHeader",
            BackColor = Color1,
            BorderColor = Color4,
            ForeColor = Color.White,
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204))),
            Padding = new PaddingInfo(0, 0, 0, 0, 100),
            TextAlignment = TextAlignment.TopCenter
          },
          new XRControlStyle {
            Name = "OddTableValue",
            BackColor = Color2,
            BorderColor = Color4,
            ForeColor = Color.White ,
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204))),
            Padding = new PaddingInfo(0, 10, 0, 0, 100),
            TextAlignment = TextAlignment.MiddleRight
          },
          new XRControlStyle {
            Name = "RunningTitle",
            ForeColor = Color3,
            Font = new Font("Times New Roman", 9.75f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(204))),
            TextAlignment = TextAlignment.TopCenter
          }
        );



    }

    /// <summary>
    /// Cells and labels get unit substitution only; charts with an XY diagram also get localization
    /// of axis titles, strip legends, constant-line titles and series legends, on primary and
    /// secondary axes alike.
    /// </summary>
    public void HandleText_BeforePrint(object sender, PrintEventArgs e) {
      if (sender is XRTableCell lCell) {
        SetMeasureUnit(lCell.Text, v => lCell.Text = v);
      }
      if (sender is XRLabel lLabel) {
        SetMeasureUnit(lLabel.Text, v => lLabel.Text = v);
      }
      // Charts whose diagram is not an XYDiagram are left untouched.
      if (sender is XRChart lChart && lChart.Diagram is XYDiagram lDiagram) {
        Action<Axis> lSetMeasureUnitFunc = aAxis => {
          // Localizing before unit substitution lets a resource string itself carry a {Name}
          // placeholder, e.g. "rep:Depth" resolving to "Depth, {X}" and then to "Depth, m".
          Localize(aAxis.Title.Text, v => aAxis.Title.Text = v);
          SetMeasureUnit(aAxis.Title.Text, v => aAxis.Title.Text = v);
          foreach (Strip lStrip in aAxis.Strips) {
            Localize(lStrip.LegendText, v => lStrip.LegendText = v);
          }
          foreach (ConstantLine lConstantLine in aAxis.ConstantLines) {
            Localize(lConstantLine.Title.Text, v => lConstantLine.Title.Text = v);
          }

        };
        lSetMeasureUnitFunc(lDiagram.AxisX);
        foreach (Axis lAxis in lDiagram.SecondaryAxesX) {
          lSetMeasureUnitFunc(lAxis);
        }
        lSetMeasureUnitFunc(lDiagram.AxisY);
        foreach (Axis lAxis in lDiagram.SecondaryAxesY) {
          lSetMeasureUnitFunc(lAxis);
        }
        foreach(Series lSeries in lChart.Series) {
          Localize(lSeries.LegendText, v => lSeries.LegendText = v);
        }
      }
    }

    /// <summary>
    /// Each {Name} pair whose Name is a static field of SimulatorContext.DomainIds holding a long
    /// becomes the current unit symbol of that domain. For example, "Depth, {X}" becomes "Depth, m".
    /// Any other braces stay as they are.
    /// </summary>
    public void SetMeasureUnit (string aText, Action<string> aSetter) {
      // Text without '{' never reaches aSetter, so the control keeps its text untouched.
      if (aText.Contains('{')) {
        foreach (Match lMatch in Regex.Matches(aText, @"\{(\w+)\}")) {
          string lReplaceString = lMatch.Groups[1].Value;
          // GetField with no flags finds public static or instance fields only; the (long)
          // unboxing below throws InvalidCastException if the field holds another type.
          FieldInfo lField = typeof(SimulatorContext.DomainIds).GetField(lReplaceString);
          if (lField != null)
            aText = aText.Replace("{" + lReplaceString + "}", Domain.GetCurrentOUMSymbol(null, (long)lField.GetValue(null)));
        }
        // The written text no longer contains the placeholders, so later BeforePrint calls on the
        // same control leave it unchanged.
        aSetter(aText);
      }
    }

    /// <summary>
    /// Maps a text prefix to a resource class, so "sm:Name" reads property Name of the
    /// SimulatorModel resources and "rep:Name" that of the Reporting resources; built on first
    /// access.
    /// </summary>
    public static Dictionary<string, Type> LocalizationResources {
      get {
        if (localizationResources == null) {
          localizationResources = new Dictionary<string, Type>();
          localizationResources.Add("sm", typeof(SimulatorModel.Properties.Resources));
          localizationResources.Add("rep", typeof(Reporting.Properties.Resources));
        }
        return localizationResources;
      }
    }
    private static Dictionary<string, Type> localizationResources;

    /// <summary>
    /// Returns a new bitmap of the same size with every pixel's alpha scaled by aTransparency
    /// percent: 100 keeps the original alpha, 40 leaves 40% of it. aPicture is not disposed here,
    /// and the caller owns the returned bitmap.
    /// </summary>
    public static Image SetTransparency(Image aPicture, float aTransparency) {
      Bitmap lBitmap = new Bitmap(aPicture.Width, aPicture.Height);
      using (Graphics g = Graphics.FromImage(lBitmap)) {
        ColorMatrix lColorMatrix = new ColorMatrix();
        // Matrix33 multiplies the alpha channel; the other diagonal entries stay 1, so colours are
        // unchanged.
        lColorMatrix.Matrix33 = aTransparency / 100.0f;

        using ImageAttributes lImageAttributes = new ImageAttributes();
        lImageAttributes.SetColorMatrix(lColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

        g.DrawImage(aPicture, new Rectangle(0, 0, lBitmap.Width, lBitmap.Height), 0, 0, aPicture.Width, aPicture.Height, GraphicsUnit.Pixel, lImageAttributes);
      }
      return lBitmap;
    }

    /// <summary>
    /// Example: "rep:Depth, {X}" drops "rep:", stops at the first ',' (index 5), reads static
    /// property Depth and writes its value followed by ", {X}". Text with no known prefix is not
    /// written back. An unknown property name still loses its prefix.
    /// </summary>
    public void Localize(string aText, Action<string> aSetter) {
        char[] lEndsOfWord = new char[] { ' ', ':', ',' };
        // With no match, FirstOrDefault yields a default pair whose Key is null, which the next
        // check rejects.
        var lResult = LocalizationResources.FirstOrDefault(t => aText.StartsWith(t.Key + ":"));
        if (!String.IsNullOrEmpty(lResult.Key)) {
          aText = aText.Remove(0, lResult.Key.Length + 1);
          char lEnd = aText.FirstOrDefault(t => lEndsOfWord.Contains(t));
          // With no space, colon or comma left, the whole remainder is taken as the property name.
          int lIndex = lEnd != '\0' ? aText.IndexOf(lEnd) : aText.Length;
          string lPropertyName = aText.Substring(0, lIndex);
          var lPropInfo = lResult.Value.GetProperty(lPropertyName);
          if (lPropInfo != null) {
            aText = aText.Remove(0, lPropertyName.Length);
            aText = lPropInfo.GetValue(null, null).ToString() + aText;
          }
          aSetter(aText);
        }      
    }



    /// <summary>
    /// Fields are matched by exact type, so subclasses of XRTableCell, XRChart or XRLabel are
    /// skipped. Calling this twice adds each handler twice, though the second localization finds no
    /// prefix left.
    /// </summary>
    public void InitializeEvents() {
      foreach (FieldInfo lFI in this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
        if (lFI.FieldType.Equals(typeof(XRTableCell))) {
          XRTableCell lCell = (XRTableCell)lFI.GetValue(this);
          Localize(lCell.Text, v => lCell.Text = v);
          Localize(lCell.Bookmark, v => lCell.Bookmark = v);
          // Checked after localization, so a cell whose resource text brings in a placeholder is
          // still hooked.
          if (lCell.Text.Contains('{')) {
            lCell.BeforePrint += HandleText_BeforePrint;
          }
        }
        if (lFI.FieldType.Equals(typeof(XRChart))) {
          ((XRControl)lFI.GetValue(this)).BeforePrint += HandleText_BeforePrint;
        }
        if (lFI.FieldType.Equals(typeof(XRLabel))) {
          XRControl lControl = (XRControl)lFI.GetValue(this);
          Localize(lControl.Text, v => lControl.Text = v);
          Localize(lControl.Bookmark, v => lControl.Bookmark = v);
          // Labels are hooked whether or not they contain a placeholder.
          lControl.BeforePrint += HandleText_BeforePrint;
        }

      }
    }

    /// <summary>
    /// Builds top, detail and bottom bands of heights 60, 100 and 60 and sets margins 100, 100, 60,
    /// 60.
    /// </summary>
    private void InitializeComponent() {
            this.topMarginBand1 = new DevExpress.XtraReports.UI.TopMarginBand();
            this.detailBand1 = new DevExpress.XtraReports.UI.DetailBand();
            this.bottomMarginBand1 = new DevExpress.XtraReports.UI.BottomMarginBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // topMarginBand1
            // 
            this.topMarginBand1.HeightF = 60F;
            this.topMarginBand1.Name = "topMarginBand1";
            // 
            // detailBand1
            // 
            this.detailBand1.HeightF = 100F;
            this.detailBand1.Name = "detailBand1";
            // 
            // bottomMarginBand1
            // 
            this.bottomMarginBand1.HeightF = 60F;
            this.bottomMarginBand1.Name = "bottomMarginBand1";
            // 
            // BaseReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.topMarginBand1,
            this.detailBand1,
            this.bottomMarginBand1});
            this.Margins = new System.Drawing.Printing.Margins(100, 100, 60, 60);
            this.Version = "15.1";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    /// <summary>
    /// Matches only when the object data source holds exactly the object's runtime Type; an
    /// instance of a derived class does not match.
    /// </summary>
    public virtual bool IsApplicableToObject(Object aObject) {
      return DataSource is ObjectDataSource && (DataSource as ObjectDataSource).DataSource != null &&
        Object.Equals((DataSource as ObjectDataSource).DataSource, aObject.GetType());
    }

    /// <summary>
    /// The cache holds every concrete report and is filled on the first call; aExceptOf filters
    /// each call's result. The same report instances are returned on every call.
    /// </summary>
    public static IEnumerable<BaseReport> GetApplicableReports(Object aObject,
    params Type[] aExceptOf) {
      List<BaseReport> lResult = new List<BaseReport>();
      if (knownReports == null) {
        knownReports = new List<BaseReport>();
        // Each concrete subclass in this assembly is created once through its parameterless
        // constructor; Activator throws if one lacks it.
        foreach (Type lType in typeof(BaseReport).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(BaseReport)))) {
          if (!lType.IsAbstract)
            knownReports.Add(Activator.CreateInstance(lType) as BaseReport);
        }
      }
      foreach (BaseReport lReport in knownReports) {
        // aExceptOf is compared by exact type, so excluding a base report type does not exclude
        // its subclasses.
        if (lReport.IsApplicableToObject(aObject) && !aExceptOf.Contains(lReport.GetType()))
          lResult.Add(lReport);
      }
      return lResult;
    }

    static List<BaseReport> knownReports;

    private List<ReportNode> nodes;
    private DevExpress.XtraReports.UI.TopMarginBand topMarginBand1;
    private DevExpress.XtraReports.UI.DetailBand detailBand1;
    private DevExpress.XtraReports.UI.BottomMarginBand bottomMarginBand1;
  }

  public static class ChartExt {
    public static void BindSeries(this XRChart aChart, string aSeries, object aDataSource, 
      string aArgument, params string[] aValue) {
      aChart.Series[aSeries].BindToData(aDataSource, aArgument, aValue);
    }

    /// <summary>
    /// Builds a step outline with two points per item, from the previous argument to the item's
    /// argument at the item's value. Start 0, items (10, 5) and (25, 7) give (0,5), (10,5), (10,7),
    /// (25,7). The sequence is enumerated more than once and must yield the same items each time.
    /// </summary>
    public static void BindAreaSeries<T>(this XRChart aChart, string aSeries, IEnumerable<T> aDataSource, 
      double aInitialArgument, Func<T, double> aArgument,  Func<T, double> aValue) {
      // An empty source binds nothing, leaving the series as it was.
      if (aDataSource.Count() > 0) {
        KeyValuePair<double, double>[] lData = new KeyValuePair<double, double>[aDataSource.Count() * 2];
        int i = 0;
        foreach (T lT in aDataSource) {
          lData[i] = new KeyValuePair<double, double>(aInitialArgument, aValue(lT));
          aInitialArgument = aArgument(lT);
          lData[i + 1] = new KeyValuePair<double, double>(aInitialArgument, aValue(lT));
          i += 2;
        }
        aChart.BindSeries(aSeries, lData, "Key", "Value");
      }
    }

    public static void SetMinMaxLimit(this Strip aStrip, double aMin, double aMax) {
      // Raising the maximum first keeps the current maximum from lying below the new minimum while
      // that is assigned.
      aStrip.MaxLimit.AxisValue = Double.MaxValue;
      // Arguments may come in either order: (8, 3) gives minimum 3 and maximum 8.
      aStrip.MinLimit.AxisValue = Math.Min(aMin, aMax);
      aStrip.MaxLimit.AxisValue = Math.Max(aMin, aMax);
    }

    /// <summary>
    /// Widens the whole range so every strip falls inside it; an axis with no strips makes Min
    /// throw InvalidOperationException, and the casts assume numeric range values.
    /// </summary>
    public static void MakeStripsVisible(this Axis2D aAxis) {
      double lMinStrip = aAxis.Strips.Min(t => t.MinLimit.Value);
      double lMaxStrip = aAxis.Strips.Max(t => t.MaxLimit.Value);
      aAxis.WholeRange.SetMinMaxValues(Math.Min((double)aAxis.WholeRange.MinValue, lMinStrip), 
        Math.Max((double)aAxis.WholeRange.MaxValue, lMaxStrip));
    }

    public static Axis2D GetAxisY(this XRChart aChart, string aName) {
      // Yields null when no Y axis, primary or secondary, has that name.
      return (aChart.Diagram as XYDiagram).GetAllAxesY().FirstOrDefault(t => t.Name.Equals(aName));
    }

    public static Color GetPaletteColor(this XRChart aChart, string aSeries) {
      // Palette entries are requested for the number of series and indexed by the series'
      // position, so a series gets the colour the palette gives that position.
      return aChart.GetPaletteEntries(aChart.Series.Count)[aChart.Series.IndexOf(aChart.GetSeriesByName(aSeries))].Color;
    }

    public static void MatchColor(this XRChart aChart, string aAxis, string aSeries) {
      SecondaryAxisY lAxis = (aChart.Diagram as XYDiagram).SecondaryAxesY.GetAxisByName(aAxis);
      Series lSeries = aChart.GetSeriesByName(aSeries);
      PaletteEntry[] lEntries = aChart.GetPaletteEntries(aChart.Series.Count);
      // Axis line, title and labels all take the series' palette colour, tying the secondary axis
      // visually to that series.
      lAxis.Label.TextColor = lAxis.Title.TextColor = lAxis.Color = lEntries[aChart.Series.IndexOf(lSeries)].Color;
    }

  }

  /// <summary>
  /// Tree entry whose Childs list is created once and cannot be replaced, though its contents can
  /// change.
  /// </summary>
  public class ReportNode {
    public ReportNode(string aText, bool aVisible = true) {
      Text = aText;
      Visible = aVisible;
      Childs = new List<ReportNode>();
    }

    public string Text { get; set; }
    public bool Visible { get; set; }
    public List<ReportNode> Childs { get; private set; }
  }

  /// <summary>
  /// Visible is read each time the band prints, so changing it after construction affects the next
  /// printing.
  /// </summary>
  public class DetailNode : ReportNode {
    public DetailNode(string aText, DetailBand aDetail, bool aVisible = true) :
      base(aText, aVisible) {
        aDetail.BeforePrint += Detail_BeforePrint;
    }

    public DetailNode(string aText, DetailReportBand aDetail, bool aVisible = true) :
      base(aText, aVisible) {
        aDetail.BeforePrint += Detail_BeforePrint;
    }

    void Detail_BeforePrint(object sender, PrintEventArgs e) {
      // An invisible node cancels printing of its detail band.
      e.Cancel = !Visible;
    }
  }
}
