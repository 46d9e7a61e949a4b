namespace IXDEFEN.Units {
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Reads a ByteSize format such as "MB", "GB1", "2Up" or "Dec KB0Down": a unit, a base and a
    /// rounding by name, and a precision as digits, in any order. Null or empty leaves all unset.
    /// </summary>
    internal static class ByteSizeFormatParser {
        public static ByteSizeFormatSpec Parse(string? format) {
            var spec = new ByteSizeFormatSpec();
            if (string.IsNullOrWhiteSpace(format))
                return spec;

            foreach (Match token in Regex.Matches(format, @"\d+|[A-Za-z]+|\S")) {
                var text = token.Value;
                if (char.IsDigit(text[0]))
                    spec.Precision = int.Parse(text);
                else if (Enum.TryParse(text, true, out ByteSize.Unit unit))
                    spec.Unit = unit;
                else if (Enum.TryParse(text, true, out ByteSize.Base @base))
                    spec.Base = @base;
                else if (Enum.TryParse(text, true, out ByteSize.Rounding rounding))
                    spec.Rounding = rounding;
                else
                    throw new FormatException($"'{text}' is not part of a byte size format.");
            }

            return spec;
        }
    }
}
