/*
 * Declares an empty view model that holds no state and has no behaviour.
 */
namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class ReportWeekListViewModel
    {
        public ReportWeekListViewModel()
        {

        }
    }
}
