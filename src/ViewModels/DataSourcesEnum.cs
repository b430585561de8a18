/*
 * Two data source choices: 文件 (file) and 数据库 (database).
 */
namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public enum DataSourcesEnum
    {
        文件,
        数据库
    }
}
