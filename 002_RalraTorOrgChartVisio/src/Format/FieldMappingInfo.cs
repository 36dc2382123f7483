namespace RalraTor.OrgChart.Visio.Format
{
    /// <summary>
    /// Contains information about a single field mapping.
    /// </summary>
    public struct FieldMappingInfo
    {
        /// <summary>The name of the row.</summary>
        public string RowName;
        /// <summary>The label for the row.</summary>
        public string Label;
        /// <summary>The key the row is mapped to.</summary>
        public string MappingKey;
        /// <summary>Indicates whether this row is mapped.</summary>
        public bool IsMapped;
        /// <summary>Indicates whether this row is hidden.</summary>
        public bool IsHidden;
    }
}
