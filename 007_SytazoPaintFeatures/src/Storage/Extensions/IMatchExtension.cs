namespace Sytazo.Paint.Features.Storage.Extensions
{
    /// <summary>
    /// 满足存储扩展条件
    /// </summary>
    public interface IMatchExtension
    {
        /// <summary>
        /// 是否满足扩展条件
        /// </summary>
        bool IsMatch(global::Sytazo.Storage.SaveInfo saveInfo);
    }
}
