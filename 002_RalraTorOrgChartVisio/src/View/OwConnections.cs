using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
    /* <summary>
     * A class that maintains a group of 1 or more connections following or preceding a given position.
     * </summary>
     */
    public class OwConnections : List<OwConnection>
    {
        private OwPositionShape _opshp = null;
        public static OwConnections GetConnections(Shape visShp)
        {
            if (!OwPositionShape.IsPositionShape(visShp)) { return null; }

            var opShp = new OwPositionShape(visShp);
            return new OwConnections(opShp);
        }
        public static OwConnections GetConnections(OwPositionShape opshp)
        {
            return new OwConnections(opshp);
        }
        //similar to above
        public static OwConnections GetConnections(OwPositionShape pos, bool getInbound, bool getOutbound)
        {
            return new OwConnections(pos, getInbound, getOutbound);
        }

        private OwConnections(OwPositionShape opShape)
        {
            this._opshp = opShape;
            this._getConnections(true, true, true);
        }
        private OwConnections(OwPositionShape opShape, bool getInbound, bool getOutbound)
        {
            this._opshp = opShape;
            this._getConnections(false, getInbound, getOutbound);
        }
        public OwPositionShape PositionShape { get { return this._opshp; } }
        private void _getConnections(bool getAny, bool getInbound, bool getOutbound)
        {
            var sh = _opshp.Shape;
            foreach (Connect cn in sh.FromConnects)
            {
                if (OwConnectorShape.IsOwConnectorShape(cn.FromSheet))
                {
                    OwConnectorShape opc = new OwConnectorShape(cn.FromSheet);
                    var con = new OwConnection(this._opshp, opc);
                    if (getAny)
                    {
                        this.Add(con);
                    }
                    else
                    {
                        if (con.Direction == OwConnection.ConnectionDirection.In)
                        {
                            if (getInbound) this.Add(con);
                        }
                        if (con.Direction == OwConnection.ConnectionDirection.Out)
                        {
                            if (getOutbound) this.Add(con);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Checks if this position has an incoming line from another position with this given orgId.
        /// Note that no lines might exist at all: user may leave positions unconnected in the chart.
        /// Also note that if a position is connected only if it has this orgId, it shouldn't have a connection line to do that: that helps setting some new features.
        /// </summary>
        public bool HasIncomingByOrgId(string superiorOrgId)
        {
            return this.Where(item => item.Direction == OwConnection.ConnectionDirection.In)
                .Where(item => (item.PositionAtOtherEnd != null)).Any(item => item.PositionAtOtherEnd.OrgId.EqualsCurrentCultureIgnoreCase(superiorOrgId));
        }
        /// <summary>
        /// Checks if this position has an incoming line from another position with this given shape id.
        /// Note that no lines might exist at all: user may leave positions unconnected in the chart.
        /// </summary>
        public bool HasIncomingByShapeId(int superiorShapeId)
        {
            return this.Where(item => item.Direction == OwConnection.ConnectionDirection.In)
                .Where(item => (item.PositionAtOtherEnd != null))
                .Any(item => item.PositionAtOtherEnd.Shape.ID == superiorShapeId);
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var con in this)
            {
                sb.AppendLine(String.Format(Resource.ConnectionDescription, con.Connector.Shape.ID, con.Direction.ToString(), con.PositionAtOtherEnd == null ? "null" : con.PositionAtOtherEnd.Shape.ID.ToString(), con.IsDottedLine.ToString()));
            }
            return sb.ToString();
        }
        public int GetConnectorTypeCount(OwConnection.ConnectionDirection dir)
        {
            var count = 0;
            foreach (var item in this)
            {
                if (item.Direction == dir) count++;
            }
            return count;
        }
    }
    public class OwConnection
    {
        public OwConnection(OwPositionShape opFromPosShape, OwConnectorShape ocConnShape)
        {
            this.PositionShape = opFromPosShape;
            _setConnectionInfo(opFromPosShape, ocConnShape);
        }
        public OwConnectorShape Connector { get; private set; }
        public OwPositionShape PositionShape { get; private set; }
        public OwPositionShape PositionAtOtherEnd { get; private set; }
        public ConnectionDirection Direction { get; private set; }

        /// <summary>
        /// True if the line has a dotted pattern.
        /// </summary>
        public bool IsDottedLine { get { return Connector.IsDottedLine(); } }

        private void _setConnectionInfo(OwPositionShape opFromPosShape, OwConnectorShape ocConnShape)
        {
            this.Connector = ocConnShape;
            this.Direction = ConnectionDirection.Unknown;
            this.PositionAtOtherEnd = null;

            foreach (Connect cn in ocConnShape.Shape.Connects)
            {
                Shape shpOther = cn.ToSheet;
                if ((shpOther != opFromPosShape.Shape) && OwPositionShape.IsPositionShape(shpOther))
                {
                    this.PositionAtOtherEnd = new OwPositionShape(shpOther);//remains null if the end is dangling
                }

                if (shpOther == opFromPosShape.Shape)//find line end that attaches to the position shape the connection is made from
                {
                    if (cn.FromPart == (short) VisFromParts.visBegin)//line starts at position = outgoing connection for the position
                    {
                        this.Direction = ConnectionDirection.Out;
                    }
                    else if (cn.FromPart == (short) VisFromParts.visEnd)//which means an end attaches to position
                    {
                        this.Direction = ConnectionDirection.In;
                    }
                }
            }
        }

        public enum ConnectionDirection { In, Out, Unknown }
    }
}
