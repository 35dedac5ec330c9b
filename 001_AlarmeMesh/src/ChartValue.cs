using System.ComponentModel;

namespace AlarmeMesh
{
    /// <summary>One bar of the master radio's charts (ViewBat, ViewLine, ViewTemp): a label and its value.</summary>
    public class ChartValue<T> : INotifyPropertyChanged
    {
        private T _v;

        public event PropertyChangedEventHandler PropertyChanged;

        public ChartValue(string name, T v)
        {
            this.name = name;
            _v = v;
        }

        public string name { get; set; }

        public T v
        {
            get { return _v; }
            set
            {
                _v = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("v"));
            }
        }
    }
}
