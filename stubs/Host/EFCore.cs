// Stand-in for EFCore, the host program's data and unit layer, which no registry serves here.
// Values are stored in source units (m, deg, degC, bar); each unit parameter has a current display
// unit, a symbol and a factor from source units, which the host may switch.
using System;
using System.Collections.Generic;

namespace EFCore {
	public enum UnitParameter { Length, Angle, Temperature, Pressure }

	public class Unit {
		public Unit(string aSymbol, double aFactor) {
			Symbol = aSymbol;
			Factor = aFactor;
		}

		public string Symbol { get; }
		/// <summary>
		/// Display units per source unit.
		/// </summary>
		public double Factor { get; }
	}

	public static class UnitSystem {
		public static Dictionary<UnitParameter, Unit> Current { get; } = new Dictionary<UnitParameter, Unit> {
			{ UnitParameter.Length, new Unit("m", 1) },
			{ UnitParameter.Angle, new Unit("deg", 1) },
			{ UnitParameter.Temperature, new Unit("degC", 1) },
			{ UnitParameter.Pressure, new Unit("bar", 1) }
		};

		public static double FromSource(double aValue, UnitParameter aParameter) => aValue * Current[aParameter].Factor;
	}

	public class CustomEFObject {
		public double GetMeasured(double aValue, UnitParameter aParameter) => UnitSystem.FromSource(aValue, aParameter);

		/// <summary>
		/// aValue is in display units; where it differs from aOld, aSetter stores it in source units.
		/// </summary>
		public void SetMeasured(double aOld, double aValue, Action<double> aSetter, UnitParameter aParameter) {
			if (aValue != aOld)
				aSetter(aValue / UnitSystem.Current[aParameter].Factor);
		}
	}

	public class EntityLink<T> {
		public T Entity { get; set; }
	}
}
