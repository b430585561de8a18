/*
 * Three waveform layouts: 平铺 (tiled), 叠加 (overlaid) and 分类 (grouped).
 */
namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    /// <summary>
    /// 波形显示方式
    /// </summary>
    public enum WavesCombinationEnum
    {
        平铺,
        叠加,
        分类
    }
}
