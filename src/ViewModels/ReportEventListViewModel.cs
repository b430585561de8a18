/*
 * An empty view model for an event report list, holding no state.
 */
using System.Windows;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class ReportEventListViewModel
    {
        public ReportEventListViewModel()
        {
        }
    }
}
