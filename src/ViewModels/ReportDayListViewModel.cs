/*
 * An empty view model for a daily report list, holding no state.
 */
using System.Windows;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class ReportDayListViewModel
    {
        public ReportDayListViewModel()
        {
        }
    }
}
