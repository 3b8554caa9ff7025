namespace Sytazo.Norvavan.Resources
{
    /// <summary>
    /// 工具栏项
    /// </summary>
    public class UIItem
    {
    }
}
