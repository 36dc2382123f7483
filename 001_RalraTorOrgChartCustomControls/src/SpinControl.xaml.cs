/*
 * A numeric up/down control. Value is a dependency property kept inside the range set by the
 * _minval and _maxval fields; both the CLR setter and the coerce callback clamp it. MinValue and
 * MaxValue raise PropertyChanged, and each setter clamps against the other bound. The Up and Down
 * buttons move Value by Step within the range. A resize handler keeps column Col0 proportional to
 * the control's height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace RalraTor.OrgChart.CustomControls
{
    /// <summary>
    /// Interaction logic for SpinControl.xaml
    /// </summary>
    public partial class SpinControl : UserControl, INotifyPropertyChanged
    {
        [Description("")]
        [Category("Common Properties")]
        public double MinValue
        {
            get
            {
                return _minval;
            }
            set
            {
                // A minimum above the current maximum is pulled down to it: with a maximum of 10,
                // setting MinValue to 20 stores 10. Raise MaxValue first when moving the range
                // upward.
                if (value > _maxval)
                {
                    _minval = _maxval;
                }
                else
                {
                    _minval = value;
                }
                    OnPropertyChanged("MinValue");
            }
        }
        [Category("Common Properties")]
        [Description("")]
        public double MaxValue
        {
            get
            {
                return _maxval;
            }
            set
            {
                // A maximum below the current minimum is raised to it. Neither setter re-clamps
                // the current Value; it is clamped again only on its next write.
                if (value < _minval)
                {
                    _maxval = _minval;
                }
                else
                {
                    _maxval = value;
                }
                OnPropertyChanged("MaxValue");
            }
        }
        [Description("")]
        [Category("Common Properties")]
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                // Clamps before storing, for example 12 with a range of 0 to 10 becomes 10.
                // OnCoerceValue applies the same clamp to writes that skip this wrapper, such as
                // bindings.
                double tempval = value;
                tempval = Math.Max(tempval, _minval);
                tempval = Math.Min(tempval, _maxval);
                SetValue(ValueProperty, tempval);
            }
        }
        [Description("")]
        [Category("Common Properties")]
        public double Step
        {
            get
            {
                return _step;
            }
            set
            {
                // A negative step is stored as its magnitude, so Up always increases and Down
                // always decreases.
                _step = Math.Abs(value);
            }
        }

        /// <summary>
        /// This initial 0 to 1 range applies until the constructor widens it.
        /// </summary>
        private double _minval = 0;
        private double _maxval = 1;
        private double _step;
        public event PropertyChangedEventHandler PropertyChanged;

        #region Construction and Destruction

        public SpinControl()
        {
            this.InitializeComponent();
            // The order matters. The minimum is set against the initial maximum of 1, then the
            // maximum is widened to 10, and Value is set last. Setting Value to 5 before MaxValue
            // would have clamped it to 1.
            MinValue = 0;
            MaxValue = 10;
            Step = 1;
            Value = 5;

        }

        #endregion Construction and Destruction

        /*      DependencyProperty
         *---------------------------------------------
         */
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                                                          "Value", typeof(double),
                                                          typeof(SpinControl), new PropertyMetadata(1.0, null, OnCoerceValue));

        private static object OnCoerceValue(DependencyObject d, object value)
        {
            SpinControl spin = (SpinControl)d;
            // Restricts any incoming value to the current range of this instance.
            return Math.Min(spin._maxval, Math.Max(spin._minval, (double)value));
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: a Value of 9.5 with a Step of 1 and a maximum of 10 gives 10.
            Value = Math.Max(MinValue, Math.Min(MaxValue, Value + Step));
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            Value = Math.Min(MaxValue, Math.Max(MinValue, Value - Step));
        }

        /// <summary>
        /// Raised only by MinValue and MaxValue; Value changes are reported through the dependency
        /// property system instead.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Col0's width is three quarters of the control's height, for example 30 for a height
            // of 40.
            GridLength height = new GridLength(this.ActualHeight * .75);
            Col0.Width = height;
        }
    }
}
