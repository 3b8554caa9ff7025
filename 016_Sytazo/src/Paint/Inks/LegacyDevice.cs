/*
 * Holds a device id with a recorded time and position.
 */
using System.Windows;
using System;
namespace Sytazo.Paint.Inks
{
    class LegacyDevice
    {
        public int Id { get; set;}
        public DateTime DeathTime { get; set;}
        public Point DeathPosition { get; set; }
    }
}
