using System.ComponentModel;

namespace RalraTor.OrgChart.Visio.Format
{
    /// <summary>
    /// Base of the format classes: tells bound controls when a format property changes.
    /// </summary>
    public class FormatBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
