/*
 * Holds the start and end times of a search as bindable properties, and keeps the event aggregator
 * and search business object it is given in read-only fields.
 */
using Prism.Events;
using Prism.Mvvm;
using System;
using Zenrozo.EWS.Client.IBLL;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class SearchViewModel : BindableBase
    {
        private DateTime _startTime;
        /// <summary>
        /// SetProperty only raises PropertyChanged when the new value differs, so assigning the
        /// same time again does not notify bindings.
        /// </summary>
        public DateTime StartTime
        {
            set => SetProperty(ref _startTime, value);
            get => _startTime;
        }

        private DateTime _endTime;
        public DateTime EndTime
        {
            set => SetProperty(ref _endTime, value);
            get => _endTime;
        }

        private readonly IEventAggregator ea;

        private readonly ISearchMsEventBLL searchMsEventBLL;
        public SearchViewModel(IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL)
        {
            this.ea = ea;
            this.searchMsEventBLL = searchMsEventBLL;
        }
    }
}
