using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.View.Refresh {
	/// <summary>
	/// Holds the connection state found for one position shape during a refresh.
	/// </summary>
	public class RefreshShape {
		public OwPositionShape PositionShape { get; private set; }
		public bool IsDisconnected { get; set; }
		public bool IsFalselyConnected { get; set; }
		public bool IsNotConnected { get; set; }
		public bool IsMissing { get; set; }
		public List<string> MissingIds { get; private set; }
		public RefreshShape(OwPositionShape opshp) {
			this.PositionShape = opshp;
			this.MissingIds = new List<string>();
		}
	}
}
