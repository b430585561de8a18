using System.Windows.Media;
using Prism.Mvvm;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>A query filter. For dates Cond1 is the start and Cond2 the end; for numbers Cond1
    /// is the upper (exclusive) and Cond2 the lower (inclusive) limit.</summary>
    public class FilterCondition<T> : BindableBase
    {
        private bool _isUse;
        private T _cond1;
        private T _cond2;

        public FilterCondition(bool isUse, T cond1, T cond2)
        {
            _isUse = isUse;
            _cond1 = cond1;
            _cond2 = cond2;
        }

        public bool IsUse { get => _isUse; set => SetProperty(ref _isUse, value); }
        public T Cond1 { get => _cond1; set => SetProperty(ref _cond1, value); }
        public T Cond2 { get => _cond2; set => SetProperty(ref _cond2, value); }
    }

    /// <summary>The alarm sound (a .wav in the audio folder) and the energy, in J, from which an event alarms.</summary>
    public class AlarmSetting
    {
        public string AlarmSound { get; set; }
        public double AlarmThreshold { get; set; }
    }

    public class AlarmLevelModel
    {
        public int Level { get; set; }
        public string ColorStr { get; set; }
    }

    /// <summary>A magnitude band of the daily report: lowerbound ≤ ML &lt; upperbound.</summary>
    public class ReportEventLevel
    {
        public double lowerbound { get; set; }
        public double upperbound { get; set; }
        public string describe { get; set; }
        public string color { get; set; }
    }

    /// <summary>A CAD layer to draw and its style.</summary>
    public class CadLayerModel
    {
        public string name { get; set; }
        public bool isShow { get; set; }
        public Color lineColor { get; set; }
        public double linewidth { get; set; }
        public double fontSize { get; set; }
        public bool lineClose { get; set; }
        public bool isFill { get; set; }
    }
}

namespace Zenrozo.EWS.Client.Common.Enums
{
    public enum SelectSort { All, Time, ML, Energy }
}
