/*
 * An empty internal view model for a monthly report list, holding no state.
 */
using System.Windows;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    class ReportMonthListViewModel
    {
        public ReportMonthListViewModel()
        {
        }
    }
}
