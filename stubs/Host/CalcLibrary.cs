// Stand-in for CalcLibrary, the host program's calculations, which no registry serves here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using SimulatorModel;

namespace CalcLibrary {
	public class EnumDescriptionConverter {
		readonly Type type;

		public EnumDescriptionConverter(Type aType) {
			type = aType;
		}

		/// <summary>
		/// The Description attribute of aValue, or its name where it has none.
		/// </summary>
		public string ToDescription(Enum aValue) =>
			type.GetField(aValue.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? aValue.ToString();
	}
}

namespace CalcLibrary.WellDesign {
	public enum WCDetailType {
		[Description("Casing")] Pipe,
		[Description("Cement plug")] CementPlug
	}

	public class WellDetail {
		public WCDetailType DetailType { get; set; }
		public double Top { get; set; }
		public double Bottom { get; set; }
		public double ID { get; set; }
	}
}

namespace CalcLibrary.WellSurvey {
	/// <summary>
	/// A vertical well: no inclination, and the true vertical depth is the measured depth.
	/// </summary>
	public class Survey {
		public double Depth { get; set; }
		public double Angle => 0;
		public double TVD => Depth;
	}
}

namespace CalcLibrary.TemperatureGradient {
	public static class Calculator {
		public static double GetTemperatureAtDepth(IEnumerable<TemperaturePoint> aProfile, double aTVD) =>
			aProfile.GetIntermediate(t => t._TVD, t => t._Temperature, aTVD, true);
	}
}
