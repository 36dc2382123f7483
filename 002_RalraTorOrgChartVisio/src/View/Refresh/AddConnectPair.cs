/*
 * Declares a class whose only member is an empty constructor.
 */
namespace RalraTor.OrgChart.Visio.View.Refresh {
	public class AddConnectPair {
		public AddConnectPair() {
		}
	}
}
