namespace RalraTor.OrgChart.Visio.Test
{
    /// <summary>
    /// Has no members and does no work.
    /// </summary>
    public class TestPhotos
    {
        public TestPhotos()
        {
        }
    }
}
