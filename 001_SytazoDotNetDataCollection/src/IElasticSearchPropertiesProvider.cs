namespace Sytazo.DotNet.DataCollection
{
    /// <summary>
    /// 返回属性
    /// </summary>
    public interface IElasticSearchPropertiesProvider
    {
        /// <summary>
        /// 获取版本字符串
        /// </summary>
        string ClientVersion { get; }

        /// <summary>
        /// 获取版本号码
        /// </summary>
        long ClientVersionValue { get; }

        /// <summary>
        /// 获取Mac地址
        /// </summary>
        string MacId { get; }
    }
}
