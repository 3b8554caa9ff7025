/*
 * Records a point's position and pressure with a capture time that is either given directly or
 * derived on first read from the tick count at construction.
 */
using System;
using System.Windows.Input;

namespace Sytazo.Paint.Inks;

public class StrokePointDetails
{
    private DateTime _time;
    public StrokePointDetails(StylusPoint point)
    {
        X = point.X;
        Y = point.Y;
        PressureFactor = point.PressureFactor;
        EnvironmentTickCount = Environment.TickCount;
    }
    public StrokePointDetails(double x, double y, float pressureFactor, DateTime time)
    {
        X = x;
        Y = y;
        PressureFactor = pressureFactor;
        _time = time;
    }
    public double X { get; }
    
    public double Y { get; }
    
    public float PressureFactor { get; }
    
    public DateTime Time
    {
        get
        {
            // For the StylusPoint constructor, the time is rebuilt by subtracting the elapsed
            // ticks from now; for example, captured at tick 1000 and read at tick 1250 gives now
            // minus 250 ms. Later reads return the cached value.
            if (_time == default)
            {
                int n = Environment.TickCount;
                DateTime now = DateTime.Now;
                
                int span = n - EnvironmentTickCount;
                
                _time = now.AddMilliseconds(-1 * span);
            }
            
            return _time;
        }
    }
    
    public int EnvironmentTickCount { get; }

    public override string ToString()
    {
        return $"x={X:0.00},y={Y:0.00},time={Time:hh:mm:ss}";
    }
}
