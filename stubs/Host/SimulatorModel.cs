// Stand-in for SimulatorModel, the host program's model, which no registry serves here. It holds
// what the reporting library reads and computes from it; `_X` is a stored value in source units,
// `X` the same value in the current display units.
using System;
using System.Collections.Generic;
using System.Linq;
using CalcLibrary.WellDesign;
using EFCore;

namespace SimulatorModel {
	public class SimulatorContext {
		/// <summary>
		/// One domain per unit parameter.
		/// </summary>
		public static class DomainIds {
			public static long Length = (long)UnitParameter.Length;
			public static long Angle = (long)UnitParameter.Angle;
			public static long Temperature = (long)UnitParameter.Temperature;
			public static long Pressure = (long)UnitParameter.Pressure;
		}
	}

	public static class Domain {
		public static string GetCurrentOUMSymbol(SimulatorContext aContext, long aDomainId) =>
			UnitSystem.Current[(UnitParameter)aDomainId].Symbol;
	}

	public static class ProfileExt {
		/// <summary>
		/// Interpolates y linearly along x between the points on either side of aAt. Outside the
		/// points the outer segment is extended, or with aClamp the end value is kept.
		/// </summary>
		public static double GetIntermediate<T>(this IEnumerable<T> aPoints, Func<T, double> aX, Func<T, double> aY, double aAt, bool aClamp) {
			List<T> lPoints = aPoints.OrderBy(aX).ToList();
			if (lPoints.Count < 2)
				return lPoints.Count == 0 ? double.NaN : aY(lPoints[0]);
			int i = 1;
			while (i < lPoints.Count - 1 && aX(lPoints[i]) < aAt)
				i++;
			double lX0 = aX(lPoints[i - 1]), lY0 = aY(lPoints[i - 1]);
			double lShare = (aAt - lX0) / (aX(lPoints[i]) - lX0);
			if (aClamp)
				lShare = Math.Max(0, Math.Min(1, lShare));
			return lY0 + lShare * (aY(lPoints[i]) - lY0);
		}
	}

	public enum RigLocation { Onshore, Offshore }

	public class RigType {
		public RigLocation Location { get; set; }
	}

	public class Rig : CustomEFObject {
		public double _AirGap { get; set; }
		/// <summary>
		/// The sea floor below the rig's kelly bushing.
		/// </summary>
		public double _RKBDepth { get; set; }
		public RigType _RigType { get; set; }
		public double AirGap => GetMeasured(_AirGap, UnitParameter.Length);
		public double SeaDepth => GetMeasured(_RKBDepth - _AirGap, UnitParameter.Length);
	}

	public class Rock {
		public string Name { get; set; }
	}

	public class Stratum {
		public virtual double _Top { get; set; }
		public double _Bottom { get; set; }
		public EntityLink<Rock> RockLink { get; } = new EntityLink<Rock>();
		public Rock _Rock { get => RockLink.Entity; set => RockLink.Entity = value; }
		public Rock Rock => _Rock;
	}

	public class DrillingInterval { }

	public class DrillingProcess {
		public double _InitialDepth { get; set; }
	}

	public class FluidProperties {
		public double MudWeight { get; set; }
	}

	public class PipeType {
		public string Name { get; set; }
	}

	public class Pipe {
		public double OD { get; set; }
		public double ID { get; set; }
		public PipeType _PipeType { get; set; }
	}

	public class PipeSection {
		public Pipe _Pipe { get; set; }
		public double Length { get; set; }
	}

	public class TemperaturePoint {
		public double _TVD { get; set; }
		public double _Temperature { get; set; }
	}

	public class PressurePoint {
		public double _TVD { get; set; }
		public double _EqDensity { get; set; }
	}

	public class WCDetail {
		public string Name { get; set; }
		public double TopMD { get; set; }
		public double Bottom { get; set; }
		public double IR { get; set; }

		public static void Read(WCDetail aTo, WellDetail aDetail) {
			aTo.TopMD = aDetail.Top;
			aTo.Bottom = aDetail.Bottom;
			aTo.IR = aDetail.ID / 2;
		}
	}

	public class WellConstruction {
		public List<WellDetail> Details { get; set; }
	}

	public class Project {
		public Rig Rig { get; set; }
		public List<Stratum> Lithology { get; set; } = new List<Stratum>();
		public double InitialOperationsDepth { get; set; }
		public DrillingProcess DrillingProcess { get; set; }
		/// <summary>
		/// The planned well-construction details, from surface.
		/// </summary>
		public List<WellDetail> WellConstruction { get; set; } = new List<WellDetail>();
		public List<TemperaturePoint> TemperatureProfile { get; set; } = new List<TemperaturePoint>();
		public List<FluidProperties> MudInHole { get; set; } = new List<FluidProperties>();
		public List<PressurePoint> PorePressureProfile { get; set; } = new List<PressurePoint>();
		public List<PressurePoint> FracturePressureProfile { get; set; } = new List<PressurePoint>();

		/// <summary>
		/// The project's details that begin above aDepth, each cut at aDepth.
		/// </summary>
		public static WellConstruction BuildWellConstruction(Project aProject, DrillingInterval aInterval, double aDepth) =>
			new WellConstruction {
				Details = aProject.WellConstruction.Where(t => t.Top < aDepth).Select(t => new WellDetail {
					DetailType = t.DetailType, Top = t.Top, Bottom = Math.Min(t.Bottom, aDepth), ID = t.ID
				}).ToList()
			};
	}
}

namespace SimulatorModel.Properties {
	public static class Resources {
		public static string Air => "Air";
		public static string Water => "Sea water";
	}
}
