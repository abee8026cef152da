namespace PluginLib.Utils
{
    /// <summary>
    /// 项目路径配置接口
    /// </summary>
    public interface IIiPathConfig
    {
        /// <summary>
        /// 日志路径
        /// </summary>
        string LogPath { get; set; }

        /// <summary>
        /// 模型文件夹名称
        /// </summary>
        string ModelFolderName { get; }
        /// <summary>
        /// 启用日志功能
        /// </summary>
        bool EnableLogging { get; set; }
    }
}
