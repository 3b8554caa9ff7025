/*
 * Keeps a short shared running average of recent pen pressures. SetPressure clamps each value into
 * [MinValue, 1], keeps only the newest five and records the time. Current returns their mean, or
 * Default (0.5) once 300 ms pass without a new value, because both members clear the queue after
 * that interval. For example, 0.2, 0.4 and 0.6 read as 0.4.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Sytazo.Paint.Inks.BrushPen_
{   public static class PressureFactor
    {
        static readonly Queue<float> PressureFactors;
        static DateTime _lastPressureFactorRecievedTime;
        static PressureFactor()
        {
            PressureFactors = new Queue<float>();
            Default = 0.5f;
            MinValue = 0.01f;
            ReservedPressureFacotrCount = 5;
            ClearInterval = TimeSpan.FromMilliseconds(300);
        }
        public static float Default { get; set; }
        public static float MinValue { get; set; }
        public static float Current
        {
            get
            {
                UpdatePressureFactorQueue();

                if (PressureFactors.Count == 0)
                {
                    return Default;
                }
                else
                {
                    return PressureFactors.Average();
                }
            }
        }
        public static int ReservedPressureFacotrCount { get; set; }
        public static TimeSpan ClearInterval { get; set; }
        public static void SetPressure(float pressureFactor)
        {
            if (pressureFactor>1f)
            {
                pressureFactor = 1f;
            }
            // Values at or below 0.01, negatives included, become 0.01.
            if (pressureFactor <= MinValue)
            {
                pressureFactor = MinValue;
            }
            UpdatePressureFactorQueue();

            PressureFactors.Enqueue(pressureFactor);
            // A loop is used instead of one Dequeue, so lowering the reserved count trims the
            // queue at the next call.
            while (PressureFactors.Count > ReservedPressureFacotrCount)
            {
                PressureFactors.Dequeue();
            }
            _lastPressureFactorRecievedTime = DateTime.Now;
        }

        private static void UpdatePressureFactorQueue()
        {
            var now = DateTime.Now;
            if ((now - _lastPressureFactorRecievedTime) > ClearInterval)
            {
                PressureFactors.Clear();
            }
        }
    }
}
