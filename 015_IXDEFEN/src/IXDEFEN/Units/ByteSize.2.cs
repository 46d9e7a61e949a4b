/*
 * Holds a byte count as a long and converts between bytes and scaled units in base 1024 or 1000.
 * The constructors scale a value in a given unit up to bytes. ToString parses a format string into
 * a ByteSizeFormatSpec, takes an explicit or automatic unit, divides, rounds to a precision, and
 * places the number into a localized template for that unit. ToLargestUnit makes the same
 * automatic unit choice but returns the unrounded scaled number as a ScaledByteSize.
 */
namespace IXDEFEN.Units {
    using System;
	using System.Globalization;
	using System.Resources;

	using IXDEFEN.Strings;

	public class ByteSize : IFormattable {

		/// <summary>
		/// Aliases share values. GetBase maps every member except Decimal, including System, to
		/// 1024.
		/// </summary>
		public enum Base {
			System = 0,
			Sys = 0,
			Binary = 1024, 
			Bin = 1024,
			Decimal = 1000,
			Dec = 1000
		}

		internal enum Rounding { Default, Up, Down }

		/// <summary>
		/// The constructors and ToLargestUnit cast these members to exponents, so the declaration
		/// order gives B through EB the exponents 0 to 6.
		/// </summary>
		public enum Unit {
			/// <summary>Bytes</summary>
			B,
			/// <summary>Kilobytes</summary>
			KB,
			/// <summary>Megabytes</summary>
			MB,
			/// <summary>Gigabytes</summary>
			GB,
			/// <summary>Terabytes</summary>
			TB,
			/// <summary>Petabytes</summary>
			PB,
			/// <summary>Exabytes</summary>
			EB
		}

		/// <summary>
		/// These constants are always binary multiples, regardless of the Base option.
		/// </summary>
		public const long OneKB = 1024;
		public const long OneMB = OneKB * 1024;
		public const long OneGB = OneMB * 1024;
		public const long OneTB = OneGB * 1024;
		public const long OnePB = OneTB * 1024;
		public const long OneEB = OnePB * 1024;

		public ByteSize(long unitValue, Unit unit, Base @base = Base.System) : this((double)unitValue, unit, @base) { }
		public ByteSize(double unitValue, Unit unit, Base @base = Base.System)
        {
			var b = GetBase(@base);
			var exp = (int)unit;
            double unitsToBytesMultiplier = Math.Pow(b, exp);
			// The cast truncates fractional bytes toward zero. For example, 1.5 KB in base 1024 is
			// 1.5 * 1024 = 1536 bytes.
			Value = (long)(unitValue * unitsToBytesMultiplier);
        }

        public ByteSize(long value)
        {
            Value = value;
        }

        public ScaledByteSize ToLargestUnit(Base @base = Base.System) {
			var b = GetBase(@base);
            Unit unit = SelectAutoUnit(Value, b);
            int exp = (int)unit;
            double divisor = Math.Pow(b, exp);
            return new ScaledByteSize(Value / divisor, unit, @base);
        }

        public long Value { get; }

		public static string ToString(long bytes, string? format = null, IFormatProvider? formatProvider = null) {
            return new ByteSize(bytes).ToString(format, formatProvider);
        }

        public override string ToString() {
            return ToString(null, null);
        }

        public string ToString(string? format, IFormatProvider? formatProvider) {
			var spec = ByteSizeFormatParser.Parse(format);
			// Uses two decimals when the format gives no precision.
			var precision = spec.Precision ?? 2;

			double scaled = ScaleValue(Value, spec, out Unit resolvedUnit);
            double rounded = ApplyPrecisionAndRounding(scaled, precision, spec.Rounding ?? Rounding.Default);

			// The N format with the same precision adds group separators for the provider's
			// culture.
			string formatSpec = "N" + precision;
			string numberText = rounded.ToString(formatSpec, formatProvider);
			var culture = (formatProvider as CultureInfo) ?? CultureInfo.CurrentUICulture;
			// Each unit has its own localized template, looked up in the provider's culture or
			// else the current UI culture.
			string format2 = Localized.Default.Get($"ByteSizeFormat_{resolvedUnit}", culture);
			return string.Format(culture, format2, numberText);
        }
        private static double ApplyPrecisionAndRounding(double value, int precision, Rounding rounding) {
			var factor = Math.Pow(10, precision);
            double rounded;
            // Up and Down scale by 10^precision and then take the ceiling or the floor. For
            // example, 1.234 at precision 2 rounded Up gives ceiling(123.4) / 100 = 1.24. Default
            // rounds halves to even, so 0.125 becomes 0.12.
            switch (rounding) {
                case Rounding.Up:
                    rounded = Math.Ceiling(value * factor) / factor;
                    break;
                case Rounding.Down:
                    rounded = Math.Floor(value * factor) / factor;
                    break;
                default:
                    rounded = Math.Round(value, precision, MidpointRounding.ToEven);
                    break;
            }
			return rounded;
        }
        
        private static double ScaleValue(long bytes, ByteSizeFormatSpec spec, out Unit resolvedUnit) {
			var @base = GetBase(spec.Base ?? Base.System);
			
			// A unit given in the format takes precedence; otherwise the unit is chosen from the
			// magnitude.
			resolvedUnit = spec.Unit ?? SelectAutoUnit(bytes, @base);
			int exp = GetUnitExponent(resolvedUnit);

			double divisor = Math.Pow(@base, exp);
			return bytes / divisor;
		}

		private static long GetBase(Base @base) => @base == Base.Decimal ? 1000 : 1024;
		
		/// <summary>
		/// Unlike the casts elsewhere, this explicit map throws for any value outside the declared
		/// units.
		/// </summary>
		private static int GetUnitExponent(Unit unit) {
			return unit switch {
				Unit.B => 0,
				Unit.KB => 1,
				Unit.MB => 2,
				Unit.GB => 3,
				Unit.TB => 4,
				Unit.PB => 5,
				Unit.EB => 6,
				_ => throw new InvalidOperationException("Auto unit has no fixed exponent.")
			};
		}
		/// <summary>
		/// Picks the smallest unit whose next step exceeds the magnitude. For example, 1536 bytes
		/// in base 1024 is not below 1024 but is below 1024², so the result is KB. Zero gives B,
		/// negative counts use their absolute value, and anything larger stays EB.
		/// </summary>
		private static Unit SelectAutoUnit(long bytes, long @base) {
			if (bytes == 0)
				return Unit.B;

			double abs = Math.Abs((double)bytes);

			Unit[] units = {
				Unit.B,
				Unit.KB,
				Unit.MB,
				Unit.GB,
				Unit.TB,
				Unit.PB,
				Unit.EB
			};

			double scale = 1;

			for (int i = 0; i < units.Length; i++) {
				if (abs < scale * @base)
					return units[i];

				scale *= @base;
			}

			return Unit.EB;
		}

	}

	/// <summary>
	/// Parsed form of a format string. A null field means the format left it out and the defaults
	/// in ToString and ScaleValue apply.
	/// </summary>
	internal sealed class ByteSizeFormatSpec {
		internal ByteSize.Unit? Unit;
		internal ByteSize.Base? Base;
		internal int? Precision;     // optional
		internal ByteSize.Rounding? Rounding; // optional
	}

	/// <summary>
	/// Result of ToLargestUnit: the byte count expressed in Unit, together with the Base option it
	/// was computed for.
	/// </summary>
	public readonly struct ScaledByteSize {
        public ScaledByteSize(double value, ByteSize.Unit unit, ByteSize.Base @base) {
            Value = value;
            Unit = unit;
            Base = @base;
        }

        public double Value { get; }
        public ByteSize.Unit Unit { get; }
        public ByteSize.Base Base { get; }
    }
}
