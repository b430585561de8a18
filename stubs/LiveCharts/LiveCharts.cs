// Stand-in for LiveCharts (core): chart value collections that tell their listeners about each
// change, the series interface and the chart point. Nothing here draws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LiveCharts.Definitions.Charts;
using LiveCharts.Definitions.Series;
using LiveCharts.Helpers;

namespace LiveCharts.Helpers
{
    public delegate void NoisyCollectionCollectionChanged<in T>(IEnumerable<T> oldItems, IEnumerable<T> newItems);

    /// <summary>A list that raises NoisyCollectionChanged after each add and remove, outside any lock,
    /// so a handler may change the list again.</summary>
    public class NoisyCollection<T> : IList<T>, IList
    {
        private readonly List<T> _items = new List<T>();

        public event NoisyCollectionCollectionChanged<T> NoisyCollectionChanged;

        public T this[int index] { get => _items[index]; set { T old = _items[index]; _items[index] = value; NoisyCollectionChanged?.Invoke(new[] { old }, new[] { value }); } }
        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;

        public void Add(T item) => Insert(_items.Count, item);
        public void Insert(int index, T item) { _items.Insert(index, item); NoisyCollectionChanged?.Invoke(null, new[] { item }); }
        public void RemoveAt(int index) { T old = _items[index]; _items.RemoveAt(index); NoisyCollectionChanged?.Invoke(new[] { old }, null); }
        public bool Remove(T item) { int i = _items.IndexOf(item); if (i < 0) return false; RemoveAt(i); return true; }
        public void Clear() { var old = _items.ToArray(); _items.Clear(); NoisyCollectionChanged?.Invoke(old, null); }
        public bool Contains(T item) => _items.Contains(item);
        public int IndexOf(T item) => _items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        int IList.Add(object value) { Add((T)value); return Count - 1; }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
    }
}

namespace LiveCharts.Definitions.Series
{
    public interface ISeriesView
    {
        string Title { get; }
        IChartValues Values { get; set; }
    }
}

namespace LiveCharts.Definitions.Charts
{
    public interface IChartView { }
}

namespace LiveCharts.Defaults
{
    public class ObservableValue : INotifyPropertyChanged
    {
        private double _value;
        public ObservableValue(double value) { _value = value; }
        public double Value { get => _value; set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); } }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

namespace LiveCharts
{
    public interface IChartValues : IList { }

    /// <summary>
    /// Items are only stored here, so a Value change on an ObservableValue in the list reaches no
    /// chart, while LiveCharts' ChartValues tracks such changes and updates its series.
    /// </summary>
    public class ChartValues<T> : NoisyCollection<T>, IChartValues { }

    public class SeriesCollection : NoisyCollection<ISeriesView> { }

    public class ChartPoint
    {
        public double Y { get; set; }
        /// <summary>This point's share of the sum over its series' chart.</summary>
        public double Participation { get; set; }
        public IChartView ChartView { get; set; }
        public ISeriesView SeriesView { get; set; }
    }
}
