using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using VisioUtils = Microsoft.Office.Interop.Visio.VisioUtils;

namespace RalraTor.OrgChart.Visio.View
{
    public class OwConnectorShape : OwShapeBase
    {
        public enum RelationshipTypes { Unknown = 0, DirectReport, DottedLineReport1, DottedLineReport2, DottedLineReport3, Assistant }

        /// <summary>
        /// The master name of dynamic connector shapes used to represent connnections between position shapes.
        /// </summary>
        public const string MasterName = "Dynamic connector";
        /// <summary>
        /// A constant string value of the "owClass" user cell of connector shapes.
        /// </summary>
        public const string OwClassName = "owConnector";

        /// <summary>
        /// Contains the "User" cells of the connector shapes.
        /// </summary>
        public static class UserCellNames
        {
            public const string OwClass = "User.owClass";
            public const string ConnectorType = "User.owConnType";
        }
        /// <summary>
        /// Contains the "Shape data" cells of the connector shapes.
        /// </summary>
        public static class ShapeDataCellNames
        {
            public const string ConnectorType = "Prop.owConnType";
        }

        private const string ToIdFormula = "IFERROR(Sheet.[ID]![CELLNAME],\"\")";
        private const string FromIdFormula = "IFERROR(Sheet.[ID]!Prop.owKey,\"\")";
        /// <summary>
        /// Auto-route option
        /// </summary>
        public const VisCellVals DefaultRouting = VisCellVals.visXFormResizeDontCare;
        /// <summary>
        /// The option defines a compact routing.
        /// </summary>
        public const VisCellVals CompactRouting = VisCellVals.visXFormResizeScale;


        /// <summary>
        /// Defines if a given shape is a connector shape.
        /// </summary>
        public static Boolean IsOwConnectorShape(Shape visShape)
        {
            return IsOwClass(visShape, OwClassName);
        }

        public OwConnectorShape(Shape visShape)
            : base(visShape)
        {
        }

        /// <summary>
        /// Gets the position to where this shape connects as superior of another (or it is an assistant etc relationship).
        /// </summary>
        /// <returns>An OrgChartPositionShape instance that corresponds to the Position shape, or null if the reference failed.</returns>
        public OwPositionShape GetSuperiorPosition()
        {
            return this._getPositionAtEnd(VisFromParts.visBegin);
        }
        /// <summary>
        /// Gets the end of the line to where this shape connects as subordinate of another (or it is an assistant etc relationship).
        /// </summary>
        /// <returns>An OrgChartPositionShape instance that corresponds to the Position shape, or null if the reference failed.</returns>
        public OwPositionShape GetSubordinatePosition()
        {
            return this._getPositionAtEnd(VisFromParts.visEnd);
        }
        /// <summary>
        /// Checks if the shape (presumably, a connector shape) is connected to a Position shape at both ends.
        /// Returns false when the shape is a connector and the connection is implemented correctly.
        /// </summary>
        public bool IsIncorrect
        {
            get
            {
                if (this.IsDisconnected) return true;//no super.. or subordinate
                var sup = GetSuperiorPosition();
                var sub = GetSubordinatePosition();
                if (sup == null || sub == null)
                    return true;
                var relType = _getRelationship();
                if (relType == RelationshipTypes.Unknown)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Checks if this Connector shape has less then two ends.
        /// It may only mean the drawing is incomplete, or the line is in the process of being drawn.
        /// </summary>
        public bool IsDisconnected { get { return (this._visShp.Connects.Count != 2); } }
        /// <summary>
        /// Checks if this Connector shape has the "From" end disconnected.
        /// It may only mean the drawing is incomplete, or the line is in the process of being connected.
        /// </summary>
        public bool IsDisconnectedFromSuperior { get { return (this.IsDisconnected && (this.GetSuperiorPosition() == null)); } }
        /// <summary>
        /// Checks if this Connector shape has the "To" end disconnected.
        /// It may only mean the drawing is incomplete, or the line is in the process of being connected.
        /// </summary>
        public bool IsDisconnectedFromSubordinate { get { return (this.IsDisconnected && (this.GetSubordinatePosition() == null)); } }
        /// <summary>
        /// Checks if the connector is a direct report one, dotted or other.
        /// </summary>
        public RelationshipTypes Relationship { get { return _getRelationship(); } }
        private RelationshipTypes _getRelationship()
        {
            var supPos = this.GetSuperiorPosition();
            var subPos = this.GetSubordinatePosition();
            if (supPos == null || subPos == null)
            {
                return RelationshipTypes.Unknown;
            }

            var supId = supPos.OrgId;
            if (supId.EqualsCurrentCultureIgnoreCase(subPos.IdReportsTo))
            {
                return RelationshipTypes.DirectReport;
            }

            if (supId.EqualsCurrentCultureIgnoreCase(subPos.IdDottedReports1))
            {
                return RelationshipTypes.DottedLineReport1;
            }
            if (supId.EqualsCurrentCultureIgnoreCase(subPos.IdDottedReports2))
            {
                return RelationshipTypes.DottedLineReport2;
            }
            if (supId.EqualsCurrentCultureIgnoreCase(subPos.IdDottedReports3))
            {
                return RelationshipTypes.DottedLineReport3;
            }
            return RelationshipTypes.Unknown;
        }

        private OwPositionShape _getPositionAtEnd(VisFromParts part)
        {
            var shapeAtEnd = this._getShapeAtEnd(part);
            if (shapeAtEnd == null)
            {//one of the links is missing
                return null;
            }
            if (OwPositionShape.IsPositionShape(shapeAtEnd))
            {//which shouldn't be nessesary to test, just in case
                return new OwPositionShape(shapeAtEnd);
            }
            return null;
        }

        private Shape _getShapeAtEnd(VisFromParts part)
        {
            if (this._visShp.Connects.Count == 0)
            {//no lines: the Shape is completely disconnected
                return null;
            }
            foreach (Connect cnct in this._visShp.Connects)
            {
                if (cnct.FromPart == (Int16)part)
                {
                    return cnct.ToSheet;
                }
            }
            return null;
        }

        /// <summary>
        /// Test the value of the owConnType cell.
        /// </summary>
        public Boolean IsDottedLine()
        {
            if (this._visShp.get_CellExistsAnywhereU(UserCellNames.ConnectorType))
            {
                var val = (int)this._visShp[UserCellNames.ConnectorType].ResultIU;
                return (val == 1);
            }
            Debug.WriteLine("Connector shape " + this._visShp.ID + " is missing the " + UserCellNames.ConnectorType + " cell.");
            return true;
        }

        public void SetBeginPoint(int idFrom, bool isDottedLine, bool isAssistant, VisioUtils.MultiSetter ms)
        {
            var glueFrom = isDottedLine ? OwPositionShape.ConnectionPointName(ConnectionPoints.BottomLeft)
                : (isAssistant? OwPositionShape.ConnectionPointName(ConnectionPoints.Right)
                : OwPositionShape.ConnectionPointName(ConnectionPoints.Bottom));
            short shpid = (short)this._visShp.ID;
            string frmFrm = "PAR(PNT(Sheet.[IdFrom]!Connections.[CpName].X,Sheet.[IdFrom]!Connections.[CpName].Y))";
            frmFrm = frmFrm.Replace("[IdFrom]", idFrom.ToString());
            frmFrm = frmFrm.Replace("[CpName]", glueFrom);

            ms.AddFormula(shpid, Cells_SRC.BeginX, frmFrm);
            ms.AddFormula(shpid, Cells_SRC.BeginY, frmFrm);

            ms.AddFormula(shpid, Cells_SRC.BeginTrigger, "_XFTRIGGER(Sheet." + idFrom + "!EventXFMod)");
            ms.AddFormula(shpid, Cells_SRC.WalkPreference, "0");
        }
        public void SetBeginEndPoints(int idFrom, int idTo, bool isDottedLine, bool isAssistant, VisioUtils.MultiSetter ms)
        {
            var glueFrom = isDottedLine ? OwPositionShape.ConnectionPointName(ConnectionPoints.BottomLeft)
                : (isAssistant ? OwPositionShape.ConnectionPointName(ConnectionPoints.Right)
                : OwPositionShape.ConnectionPointName(ConnectionPoints.Bottom));
            var glueTo = isDottedLine ? OwPositionShape.ConnectionPointName(ConnectionPoints.TopLeft)
                : (isAssistant ? OwPositionShape.ConnectionPointName(ConnectionPoints.Left)
                : OwPositionShape.ConnectionPointName(ConnectionPoints.Top));

            this._setDottedLine(isDottedLine, ms);

            short shpid = (short)this._visShp.ID;
            string frmFrm = "PAR(PNT(Sheet.[IdFrom]!Connections.[CpName].X,Sheet.[IdFrom]!Connections.[CpName].Y))";
            frmFrm = frmFrm.Replace("[IdFrom]", idFrom.ToString());
            frmFrm = frmFrm.Replace("[CpName]", glueFrom);
            ms.AddFormula(shpid, Cells_SRC.BeginX, frmFrm);
            ms.AddFormula(shpid, Cells_SRC.BeginY, frmFrm);
            ms.AddFormula(shpid, Cells_SRC.BeginTrigger, "_XFTRIGGER(Sheet." + idFrom + "!EventXFMod)");
            ms.AddFormula(shpid, Cells_SRC.WalkPreference, "0");

            string frmTo = "PAR(PNT(Sheet.[IdTo]!Connections.[CpName].X,Sheet.[IdTo]!Connections.[CpName].Y))";
            frmTo = frmTo.Replace("[IdTo]", idTo.ToString());
            frmTo = frmTo.Replace("[CpName]", glueTo);
            ms.AddFormula(shpid, Cells_SRC.EndX, frmTo);
            ms.AddFormula(shpid, Cells_SRC.EndY, frmTo);
            ms.AddFormula(shpid, Cells_SRC.EndTrigger, "_XFTRIGGER(Sheet." + idTo + "!EventXFMod)");
            ms.AddFormula(shpid, Cells_SRC.WalkPreference, "0");
        }

        /// <param name="idTo">Should be already converted to real id from key, if necessary.</param>
        public void MoveEndGluePoint(int idTo, ConnectionPoints connPt)
        {
            string glueTo = OwPositionShape.ConnectionPointName(connPt);
            string frmTo = "PAR(PNT(Sheet.[IDTO]!Connections.[CPNAME].X,Sheet.[IDTO]!Connections.[CPNAME].Y))";
            frmTo = frmTo.Replace("[IDTO]", idTo.ToString());
            frmTo = frmTo.Replace("[CPNAME]", glueTo);
            this._visShp.Cell_EndX().FormulaForceU = frmTo;
            this._visShp.Cell_EndY().FormulaForceU = frmTo;
        }
        /// <param name="idFrom">Should be already converted to real id from key, if necessary.</param>
        public void MoveBeginGluePoint(int idFrom, ConnectionPoints connPt)
        {
            string glueFrom = OwPositionShape.ConnectionPointName(connPt);
            string frmFrm = "PAR(PNT(Sheet.[IDFROM]!Connections.[CPNAME].X,Sheet.[IDFROM]!Connections.[CPNAME].Y))";
            frmFrm = frmFrm.Replace("[IDFROM]", idFrom.ToString());
            frmFrm = frmFrm.Replace("[CPNAME]", glueFrom);
            this._visShp.Cell_BeginX().FormulaForceU = frmFrm;
            this._visShp.Cell_BeginY().FormulaForceU = frmFrm;
        }

        public void SetRouteStyleDefault()
        {
            this._visShp.SetResultIuIfDifferent(Cells_SRC.ShapeRouteStyle, 0d);
        }
        public void SetRouteStyleForSingleColumnCompactList()
        {
            this._visShp.SetResultIuIfDifferent(Cells_SRC.ShapeRouteStyle, 2d);
        }

        public void SetDottedLine(bool isDottedLine)
        {
            if (!this._visShp.get_CellExistsAnywhereU(ShapeDataCellNames.ConnectorType))
            {
                return;
            }
            var val = isDottedLine ? "1" : "0";
            this._visShp[ShapeDataCellNames.ConnectorType].FormulaForceU = "INDEX(" + val + ",Prop.owConnType.Format)";
        }
        private void _setDottedLine(bool isDottedLine, VisioUtils.MultiSetter ms)
        {
            var cell = Cells_SRC.GetNamedCell(this._visShp, ShapeDataCellNames.ConnectorType);
            if (cell == null)
            {
                return;
            }
            var val = isDottedLine ? "1" : "0";
            ms.AddFormula((short)this._visShp.ID, cell, "INDEX(" + val + ",Prop.owConnType.Format)");
        }

        private void _getConnectionTypeInfo(RelationshipTypes rel, out string reportsToCellname, out bool bSetDottedLine)
        {
            switch (rel)
            {
                case RelationshipTypes.DirectReport:
                    reportsToCellname = "Prop.owParentKey";
                    bSetDottedLine = false;
                    break;
                case RelationshipTypes.DottedLineReport1:
                    reportsToCellname = "Prop.owDlr1";
                    bSetDottedLine = true;
                    break;
                case RelationshipTypes.DottedLineReport2:
                    reportsToCellname = "Prop.owDlr2";
                    bSetDottedLine = true;
                    break;
                case RelationshipTypes.DottedLineReport3:
                    reportsToCellname = "Prop.owDlr3";
                    bSetDottedLine = true;
                    break;
                case RelationshipTypes.Assistant:
                    reportsToCellname = "Prop.owParentKey";
                    bSetDottedLine = false;
                    break;
                default:
                    reportsToCellname = "Prop.owParentKey";
                    bSetDottedLine = false;
                    break;
            }
        }
    }
}
