/*
 * Two kinds of data to load: 原始数据 (raw data) and 事件数据 (event data).
 */
namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    /// <summary>
    /// 加载数据类型
    /// </summary>
    public enum DataTypeEnum
    {
        原始数据,
        事件数据
    }
}
