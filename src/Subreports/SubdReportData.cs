/*
 * Collects a project's geology, well construction, drill string and depth-sampled properties, and
 * hands each set to an ISummaryVisualizer. SummaryAdapter reads the Project and the hole depth
 * held in _HoleDepth. Update runs four steps in order: lithology, well construction, drill string
 * and rows by depth. Each step does nothing, or clears its list, when Project is null.
 * HoleElement.Write turns pipe sections into top and bottom boundary rows. DepthData is one
 * sampled row, and StratumExt is a stratum whose top is fixed when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SimulatorModel;
using CalcLibrary.WellSurvey;
using EFCore;
using CalcLibrary.TemperatureGradient;
using System.Collections;

namespace Reporting.Subreports
{
    public class SummaryAdapter
    {
        ISummaryVisualizer visualizer;
        public DevExpress.XtraCharts.SecondaryAxisX LithologyAxis;

        Project project;
        public Project Project
        {
            get { return project; }
            set
            {
                // Setting the same reference returns early. Setting the property does not refresh
                // anything, so callers must call Update afterwards.
                if (project == value)
                    return;
                project = value;
            }
        }

        BindingList<HoleElement> pipeSections = new BindingList<HoleElement>();
        public BindingList<HoleElement> PipeSections { get { return pipeSections; } }
        bool IsTotalDepthChanged()
        {
            var aTotalLength = Project.InitialOperationsDepth;
            return DataByDepth.LastOrDefault() == null || DataByDepth.LastOrDefault().MD != aTotalLength;
        }
        public BindingList<DepthData> DataByDepth { get; private set; }
        /// <summary>
        /// Hole depth in source units. UpdateDataByDepth converts it with UnitSystem.FromSource
        /// before sampling.
        /// </summary>
        public double _HoleDepth { get; set; }
        public double _BitDepth { get; set; }
        public SummaryAdapter(ISummaryVisualizer aVisualizer)
        {
            pipeSections = new BindingList<HoleElement>();
            DataByDepth = new BindingList<DepthData>();
            visualizer = aVisualizer;
        }

        /// <summary>
        /// Adds an air layer from 0 to the air gap if there is one. Offshore rigs with water also
        /// get a water layer from the air gap to the RKB depth. Project strata follow.
        /// </summary>
        public void UpdateLithology()
        {
            if (Project == null)
                return;

            var aData = new List<Stratum>();
            if (Project.Rig.AirGap > 0)
                aData.Add(new StratumExt(0) { _Bottom = Project.Rig._AirGap, RockLink = { Entity = new Rock() { Name = SimulatorModel.Properties.Resources.Air } } });
            if (Project.Rig._RigType != null && Project.Rig._RigType.Location == RigLocation.Offshore && Project.Rig.SeaDepth > 0)
                aData.Add(new StratumExt(Project.Rig._AirGap) { _Bottom = Project.Rig._RKBDepth, RockLink = { Entity = new Rock() { Name = SimulatorModel.Properties.Resources.Water } } });

            var aDepth = _HoleDepth;
            // Strata are taken in list order, and the loop stops at the first one whose top is at
            // or below the hole depth. With a depth of 1000 and tops 0, 800 and 1000, only the
            // first two are kept. A stratum that crosses the hole depth keeps its full bottom.
            foreach (var item in Project.Lithology as List<Stratum>)
            {
                double aTop = item._Top;
                double aBot = item._Bottom;
                if (aTop >= aDepth)
                    break;
                // Zero-thickness strata are skipped.
                if (aTop == aBot)
                    continue;

                aData.Add(new StratumExt(aTop) { _Bottom = aBot, _Rock = item.Rock });
            }
            visualizer.AddLithology(aData);
        }
        public void Update()
        {
            UpdateLithology();
            UpdateWC();
            UpdateDS();
            UpdateDataByDepth();
        }
        public void UpdateWC()
        {
            if (Project == null)
                return;

            // The construction is built for the drilled length only. A hole depth of 3000 with an
            // initial depth of 500 gives 2500.
            var aDetails = Project.BuildWellConstruction(Project, (DrillingInterval)null, _HoleDepth - ((DrillingProcess)Project.DrillingProcess)._InitialDepth).Details;
            WCDetail aDetail = new WCDetail();
            {
                // Non-pipe details are copied into new WCDetail objects. Their Name is replaced by
                // the description of their detail type.
                CalcLibrary.EnumDescriptionConverter anDescriptor = new CalcLibrary.EnumDescriptionConverter(typeof(CalcLibrary.WellDesign.WCDetailType));
                List<WCDetail> aData = new List<WCDetail>();
                foreach (var item in aDetails)
                    if (item.DetailType != CalcLibrary.WellDesign.WCDetailType.Pipe)
                    {
                        var aItem = new WCDetail();
                        WCDetail.Read(aItem, item);
                        aData.Add(aItem);
                        aItem.Name = anDescriptor.ToDescription(item.DetailType);
                    }
                visualizer.AddDetails(aData);
            }

            // Pipe details are sorted by bottom, and each adds a (top MD, inner radius) step.
            // aDetail is reused, so after the loop it holds the last pipe, and that pipe's Bottom
            // closes the profile at radius 0. Bottoms 1000 and 2500 give (top1, IR1), (top2, IR2),
            // (2500, 0).
            var wcs = aDetails.Where(t => t.DetailType == CalcLibrary.WellDesign.WCDetailType.Pipe).OrderBy(t => t.Bottom);

            var data = new List<KeyValuePair<double, double>>();
            foreach (var item in wcs)
            {
                WCDetail.Read(aDetail, item);
                data.Add(new KeyValuePair<double, double>(aDetail.TopMD, aDetail.IR));
            }
            // With no pipe details, an empty list is passed on.
            if (wcs.Count() > 0)
                data.Add(new KeyValuePair<double, double>(aDetail.Bottom, 0));
            visualizer.AddOpenHole(data);
        }
        /// <summary>
        /// Passes whatever PipeSections currently holds. A null project empties it instead.
        /// </summary>
        public void UpdateDS()
        {
            if (Project == null)
            {
                PipeSections.Clear();
                return;
            }
            visualizer.AddPipeSections(PipeSections);
        }

        public void UpdateDataByDepth()
        {
            // Clearing before the null check means a missing project shows no rows. ResetBindings
            // tells bound controls that the whole list changed.
            DataByDepth.Clear();
            if (Project == null)
            {
                DataByDepth.ResetBindings();
                return;
            }

            double aDepth = UnitSystem.FromSource(_HoleDepth, UnitParameter.Length);
            // One row every 50 length units in display units, the last one clamped to hole depth.
            // For a depth of 120, aCount is 3 and rows fall at 0, 50, 100 and 120; a depth of 0
            // gives a single row at 0.
            var aCount = Math.Ceiling(aDepth / 50);
            // Each row sets the survey's Depth to the row's source-unit MD, then reads TVD and
            // Angle back. That is why MD is assigned before these reads.
            var aSurvey = new Survey();
            for (int i = 0; i <= aCount; i++)
            {
                var item = new DepthData();
                DataByDepth.Add(item);
                // The MD setter converts this display-unit value back into _MD.
                item.MD = Math.Min(50 * i, aDepth);
                aSurvey.Depth = item._MD;
                item._TVD = aSurvey.TVD;
                item.Inclination = item.GetMeasured(aSurvey.Angle, UnitParameter.Angle);
                // Temperature is set only when the deepest profile point reaches the row's TVD.
                // Rows below that keep a null temperature.
                if (Project.TemperatureProfile.LastOrDefault() != null && Project.TemperatureProfile.LastOrDefault()._TVD >= item._TVD)
                    item.Temperature = item.GetMeasured(Calculator.GetTemperatureAtDepth(Project.TemperatureProfile, item._TVD), UnitParameter.Temperature);
                // The first fluid in the hole supplies one mud weight, the same for every row.
                if (Project.MudInHole != null && Project.MudInHole.FirstOrDefault() != null)
                    item.MudWeight = ((FluidProperties)Project.MudInHole.FirstOrDefault()).MudWeight;
                // Pore and fracture equivalent densities are interpolated at the row's TVD from
                // their profiles.
                item.PoreEqDensity = item.GetMeasured(Project.PorePressureProfile.GetIntermediate(v => v._TVD, v => v._EqDensity, item._TVD, true), UnitParameter.Pressure);

                item.FractureEqDensity = item.GetMeasured(Project.FracturePressureProfile.GetIntermediate(v => v._TVD, v => v._EqDensity, item._TVD, true), UnitParameter.Pressure);
            }
            DataByDepth.ResetBindings();
            visualizer.AddDataByDepth(DataByDepth);
        }
    }
    /// <summary>
    /// One boundary point of a pipe at a depth. The negative radius properties mirror the positive
    /// ones for a symmetric drawing.
    /// </summary>
    public class HoleElement
    {
        public double ID { get; set; }
        public double OD { get; set; }

        [Browsable(true)]
        public double Depth { get; set; }

        public string Name_P { get; set; }
        public string Name_N { get; set; }

        public double OuterRadius_P { get { return OD / 2; } }
        public double OuterRadius_N { get { return -OD / 2; } }
        public double InnerRadius_P { get { return ID / 2; } }
        public double InnerRadius_N { get { return -ID / 2; } }

        /// <summary>
        /// Walks sections from last to first, which takes them bottom-up, and inserts each at the
        /// front so the result reads top-down. Sections without a pipe are skipped, and so are
        /// zero-length ones other than the first. Index 0 takes all remaining length. With a total
        /// of 3000 and sections of 0, 300 and 200, the rows cover 2800–3000, 2500–2800 and 0–2500.
        /// </summary>
        public static void Write(IList<PipeSection> aDataSource, BindingList<HoleElement> aRecipient, double aTotalLength)
        {
            aRecipient.Clear();

            bool anIsOuter = false;
            for (int i = aDataSource.Count - 1; i >= 0; i--)
            {
                PipeSection aSection = aDataSource[i];
                if (aSection._Pipe == null)
                    continue;
                if (aSection.Length == 0 && aSection != aDataSource.FirstOrDefault())
                    continue;

                // Clamping keeps a section longer than the remaining length from reaching above
                // zero.
                var aLen = Math.Min(aSection.Length, aTotalLength);
                if (i == 0)
                    aLen = aTotalLength;

                string aName = String.Format("{0} - {1} x {2}", aSection._Pipe._PipeType.Name, aSection._Pipe.OD.ToString(), aSection._Pipe.ID.ToString());

                // The bottom row is inserted first, so the top row ends up before it. The label
                // alternates between the positive and negative side with each section.
                aRecipient.Insert(0, new HoleElement { ID = aSection._Pipe.ID, OD = aSection._Pipe.OD, Depth = aTotalLength, Name_N = anIsOuter ? aName : string.Empty, Name_P = !anIsOuter ? aName : string.Empty });
                aRecipient.Insert(0, new HoleElement { ID = aSection._Pipe.ID, OD = aSection._Pipe.OD, Depth = aTotalLength - aLen });
                anIsOuter = !anIsOuter;

                aTotalLength -= aLen;
                // Walking stops once the remaining length is used up, so sections above that are
                // ignored.
                if (aTotalLength <= 0)
                    break;
            }

            aRecipient.ResetBindings();
        }

        public double MD { get { return Depth; } }
    }
    /// <summary>
    /// One sampled depth row. MD is stored in source units in _MD and exposed in display units.
    /// </summary>
    public class DepthData : CustomEFObject
    {
        public double _MD { get; set; }
        public double MD
        {
            get { return GetMeasured(_MD, UnitParameter.Length); }
            set { SetMeasured(MD, value, v => _MD = v, UnitParameter.Length); }
        }
        public double _TVD { get; set; }
        public double Inclination { get; set; }
        public double Eccentricity { get; set; }
        public double? Temperature { get; set; }

        public double PoreEqDensity { get; set; }
        public double FractureEqDensity { get; set; }
        public double? MudWeight { get; set; }
    }


    /// <summary>
    /// _Top returns the value given to the constructor. This lets the adapter build air, water and
    /// copied strata with a chosen top.
    /// </summary>
    public class StratumExt : Stratum
    {
        double top;
        public StratumExt(double aTop)
        { top = aTop; }
        public override double _Top
        {
            get { return top; }
        }
    }
}
