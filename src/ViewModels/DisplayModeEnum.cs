/*
 * Two display modes: 自动 (automatic) and 手动 (manual).
 */
namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public enum DisplayModeEnum
    {
        自动,
        手动
    }
}
