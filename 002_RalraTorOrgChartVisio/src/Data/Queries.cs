/*
 * Evaluates a single filter condition against a field value held as text. A Query holds a field
 * name, a comparison type and one or two operand strings. Evaluate picks a path from the number of
 * operands the comparison needs. One- and two-operand comparisons compare as numbers when every
 * operand parses as a double, and otherwise fall back to text. Comparisons marked string-only skip
 * the parse entirely. Queries supplies localized display names and a name-to-type dictionary for
 * choosing a comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.Data
{
	internal static class ComparisonTypeExtensions
	{
		/// <summary>
		/// These types only have meaning on text, so the evaluation paths send them straight to the
		/// text comparers without trying to parse numbers.
		/// </summary>
		public static bool IsStringOnlyComparison(this ComparisonType ct)
		{
			if ((ct == ComparisonType.Contains) ||
				(ct == ComparisonType.Contains_not) ||
				(ct == ComparisonType.Ends_with) ||
				(ct == ComparisonType.Is_empty) ||
				(ct == ComparisonType.Is_empty_not) ||
				(ct == ComparisonType.Starts_with))

				return true;

			return false;
		}

		/// <summary>
		/// Zero for the constant and emptiness types, two for the Between pair, and one for every
		/// other value, including any enum member not listed here.
		/// </summary>
		public static short RequiredNumberOfArguments(this ComparisonType ct)
		{
			if ((ct == ComparisonType.AlwaysFalse) ||
				(ct == ComparisonType.AlwaysTrue) ||
				(ct == ComparisonType.Is_empty) ||
				(ct == ComparisonType.Is_empty_not))

				return 0;

			if ((ct == ComparisonType.Between) ||
				(ct == ComparisonType.Between_not))

				return 2;

			return 1;
		}
	}

	public class Queries
	{
		public static string ComparisonTypeToString(ComparisonType type)
		{
			switch (type)
			{
				case ComparisonType.Contains:
					return Resource.Comparison_Contains;

				case ComparisonType.Contains_not:
					return Resource.Comparison_ContainsNot;

				case ComparisonType.Equals:
					return Resource.Comparison_Equals;

				case ComparisonType.Equals_not:
					return Resource.Comparison_EqualsNot;

				case ComparisonType.Greater_than:
					return Resource.Comparison_GreaterThan;

				case ComparisonType.Greater_than_equal:
					return Resource.Comparison_GreaterThanOrEqualTo;

				case ComparisonType.Less_than:
					return Resource.Comparison_LessThan;

				case ComparisonType.Less_than_equal:
					return Resource.Comparison_LessThanOrEqualTo;

				case ComparisonType.Between:
					return Resource.Comparison_Between;

				case ComparisonType.Between_not:
					return Resource.Comparison_BetweenNot;

				case ComparisonType.Starts_with:
					return Resource.Comparison_StartsWith;

				case ComparisonType.Ends_with:
					return Resource.Comparison_EndsWith;

				case ComparisonType.Is_empty:
					return Resource.Comparison_IsEmpty;

				case ComparisonType.Is_empty_not:
					return Resource.Comparison_IsEmptyNot;

				default:
					return string.Empty;
			}
		}

		public static Dictionary<string, ComparisonType> GetAllComparisons()
		{
			Dictionary<string, ComparisonType> retval = new Dictionary<string, ComparisonType>();
			// Types whose display text is empty, such as AlwaysTrue and AlwaysFalse, have no case
			// in ComparisonTypeToString and so are left out of the dictionary.
			ComparisonType[] typesArray = (ComparisonType[])Enum.GetValues(typeof(ComparisonType));

			foreach (ComparisonType comparison in typesArray)
			{
				string name = ComparisonTypeToString(comparison);

				// Keys are the shown texts, so a caller can map the text a user picked back to its
				// type.
				if (!String.IsNullOrEmpty(name))
					retval.Add(name, comparison);

			}
			return retval;
		}
		public static short RequiredNumberOfArguments(ComparisonType type)
		{
			return type.RequiredNumberOfArguments();
		}
	}

	public class Query
	{
		public string FieldName { get; set; }
		public ComparisonType Comparison { get; set; }
		public string Value1 { get; set; }
		public string Value2 { get; set; }

		/// <summary>
		/// Builds a constant condition that ignores the field, with every string set to empty
		/// rather than null.
		/// </summary>
		public Query(bool alwaysTrue)
		{
			if (alwaysTrue)
				Comparison = ComparisonType.AlwaysTrue;
			else
				Comparison = ComparisonType.AlwaysFalse;

			FieldName = String.Empty;
			Value1 = String.Empty;
			Value2 = String.Empty;
		}

		/// <summary>
		/// Single-operand form; Value2 is set to empty so the two-operand paths never see null
		/// there.
		/// </summary>
		public Query(String fieldname, ComparisonType comparison, String value)
		{
			FieldName = fieldname;
			Comparison = comparison;
			Value1 = value;
			Value2 = String.Empty;
		}

		public Query(String fieldname, ComparisonType comparison, String value1, String value2)
		{
			FieldName = fieldname;
			Comparison = comparison;
			Value1 = value1;
			Value2 = value2;
		}

		/// <summary>
		/// Example: Between with Value1 "3" and Value2 "10" on "5" needs two operands, reaches the
		/// general path, parses all three, and tests 5 &gt;= 3 and 5 &lt;= 10, giving true.
		/// </summary>
		public bool Evaluate(string fieldvalue)
		{
			short iRequiredArgs = Comparison.RequiredNumberOfArguments();

			if (iRequiredArgs == 0)
				return _evaluateZeroArgument(fieldvalue);

			if (iRequiredArgs == 2)
				return _evaluateTwoArgument(fieldvalue);

			return _evaluateOneArgument(fieldvalue);
		}

		private bool _evaluateZeroArgument(string fieldvalue)
		{
			// Both null and "" count as empty.
			if (Comparison == ComparisonType.Is_empty)
				return String.IsNullOrEmpty(fieldvalue);

			if (Comparison == ComparisonType.Is_empty_not)
				return (!String.IsNullOrEmpty(fieldvalue));

			return false;
		}

		private bool _evaluateOneArgument(string fieldvalue)
		{
			if (Comparison.IsStringOnlyComparison())
				return _evaluateOneArgumentString(fieldvalue);

			return _evaluateOneArgumentGeneral(fieldvalue);
		}

		private bool _evaluateTwoArgument(string fieldvalue)
		{
			if (Comparison.IsStringOnlyComparison())
				return _evaluateTwoArgumentString(fieldvalue);

			return _evaluateTwoArgumentGeneral(fieldvalue);
		}

		private bool _evaluateTwoArgumentGeneral(string fieldvalue)
		{
			bool bNumbers = false;
			Double dFieldVal = 0, dVal1 = 0, dVal2 = 0;

			// Numeric only if all three strings parse, using the current culture's number format;
			// a field "5" with Value2 "abc" is compared as text instead.
			if (Double.TryParse(fieldvalue, out dFieldVal) &&
				Double.TryParse(Value1, out dVal1) &&
				Double.TryParse(Value2, out dVal2))
				bNumbers = true;

			if (bNumbers == false)
				return _evaluateTwoArgumentString(fieldvalue);

			if (Comparison == ComparisonType.Between)
				return ((dFieldVal >= dVal1) && (dFieldVal <= dVal2));

			if (Comparison == ComparisonType.Between_not)
				return ((dFieldVal < dVal1) || (dFieldVal > dVal2));

			return false;
		}

		private bool _evaluateTwoArgumentString(string fieldvalue)
		{
			// Text ordering uses String.CompareTo, so "5" is not between "3" and "10" here because
			// "5" sorts after "10"; fieldvalue must be non-null on this path.
			if (Comparison == ComparisonType.Between)
				return ((fieldvalue.CompareTo(Value1) >= 0) &&
					(fieldvalue.CompareTo(Value2) <= 0));

			if (Comparison == ComparisonType.Between_not)
				return ((fieldvalue.CompareTo(Value1) < 0) ||
					(fieldvalue.CompareTo(Value2) > 0));

			return false;
		}

		private bool _evaluateOneArgumentGeneral(string fieldvalue)
		{
			bool bNumbers = false;
			Double dFieldVal = 0, dVal1 = 0;

			// Example: Equals on "007" and "7" parses both to 7 and returns true, where the text
			// path would return false.
			if (Double.TryParse(fieldvalue, out dFieldVal) &&
				Double.TryParse(Value1, out dVal1))
				bNumbers = true;

			if (bNumbers == false)
				return _evaluateOneArgumentString(fieldvalue);

			switch (Comparison)
			{
				case ComparisonType.Equals:
					return (dFieldVal == dVal1);
				case ComparisonType.Equals_not:
					return (dFieldVal != dVal1);
				case ComparisonType.Greater_than:
					return (dFieldVal > dVal1);
				case ComparisonType.Greater_than_equal:
					return (dFieldVal >= dVal1);
				case ComparisonType.Less_than:
					return (dFieldVal < dVal1);
				case ComparisonType.Less_than_equal:
					return (dFieldVal <= dVal1);
				// String-only types never reach here, since Evaluate sends them to the text
				// comparer first.
				default:
					return false;
			}
		}

		/// <summary>
		/// Equals is an exact, case-sensitive match; fieldvalue must be non-null, and Contains,
		/// StartsWith and EndsWith also need a non-null Value1.
		/// </summary>
		private bool _evaluateOneArgumentString(string fieldvalue)
		{
			string stringval = this.Value1;

			if (Comparison == ComparisonType.Contains)
				return (fieldvalue.Contains(stringval));

			if (Comparison == ComparisonType.Contains_not)
				return (!fieldvalue.Contains(stringval));

			if (Comparison == ComparisonType.Ends_with)
				return fieldvalue.EndsWith(stringval);

			if (Comparison == ComparisonType.Equals)
				return fieldvalue.Equals(stringval);

			if (Comparison == ComparisonType.Equals_not)
				return (!fieldvalue.Equals(stringval));

			if (Comparison == ComparisonType.Greater_than)
				return (fieldvalue.CompareTo(stringval) > 0);

			if (Comparison == ComparisonType.Greater_than_equal)
				return (fieldvalue.CompareTo(stringval) >= 0);

			if (Comparison == ComparisonType.Less_than)
				return (fieldvalue.CompareTo(stringval) < 0);

			if (Comparison == ComparisonType.Less_than_equal)
				return (fieldvalue.CompareTo(stringval) <= 0);

			if (Comparison == ComparisonType.Starts_with)
				return (fieldvalue.StartsWith(stringval));

			return false;
		}
	}
}
