namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 值改变的事件处理方法。
    /// </summary>
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangeEventArgs<T> e);
}
