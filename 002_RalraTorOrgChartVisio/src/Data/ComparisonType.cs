namespace RalraTor.OrgChart.Visio.Data
{
    /// <summary>
    /// Specifies various comparison operators that can be used to compare values.
    /// </summary>
    public enum ComparisonType
    {
        /// <summary>Always evaluates to true.</summary>
        AlwaysTrue,
        /// <summary>Always evaluates to false.</summary>
        AlwaysFalse,
        /// <summary>Checks if one value contains another.</summary>
        Contains,
        /// <summary>Checks if one value does not contain another.</summary>
        Contains_not,
        /// <summary>Checks for equality between two values.</summary>
        Equals,
        /// <summary>Checks if two values are not equal.</summary>
        Equals_not,
        /// <summary>Checks if one value is greater than another.</summary>
        Greater_than,
        /// <summary>Checks if one value is greater than or equal to another.</summary>
        Greater_than_equal,
        /// <summary>Checks if one value is less than another.</summary>
        Less_than,
        /// <summary>Checks if one value is less than or equal to another.</summary>
        Less_than_equal,
        /// <summary>Checks if a value lies between two other values.</summary>
        Between,
        /// <summary>Checks if a value does not lie between two other values.</summary>
        Between_not,
        /// <summary>Checks if one value starts with another.</summary>
        Starts_with,
        /// <summary>Checks if one value ends with another.</summary>
        Ends_with,
        /// <summary>Checks if a value is empty.</summary>
        Is_empty,
        /// <summary>Checks if a value is not empty.</summary>
        Is_empty_not
    }
}
