// Stand-in for Sytazo.Paint.Framework.Controls.BoardUnitBox (the maker's whiteboard framework).
using System;
using System.Windows.Controls;

namespace Sytazo.Paint.Framework.Controls
{
    public class BoardUnitBox : ContentControl
    {
    }
}
