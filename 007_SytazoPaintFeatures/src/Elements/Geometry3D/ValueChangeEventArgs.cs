using System;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 值改变的事件参数。
    /// </summary>
    public class ValueChangeEventArgs<T> : EventArgs
    {
        public ValueChangeEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
