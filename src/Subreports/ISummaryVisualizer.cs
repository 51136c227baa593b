using System.Collections.Generic;
using System.ComponentModel;
using SimulatorModel;

namespace Reporting.Subreports
{
    /// <summary>
    /// Shows what SummaryAdapter.Update hands on; the library's caller implements it.
    /// </summary>
    public interface ISummaryVisualizer
    {
        void AddLithology(List<Stratum> aData);
        void AddDetails(List<WCDetail> aData);
        /// <summary>
        /// Points of depth and inner radius.
        /// </summary>
        void AddOpenHole(List<KeyValuePair<double, double>> aData);
        void AddPipeSections(BindingList<HoleElement> aData);
        void AddDataByDepth(BindingList<DepthData> aData);
    }
}
