namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 书写笔迹的模式
    /// </summary>
    public interface IPenMode
    {
    }
}
