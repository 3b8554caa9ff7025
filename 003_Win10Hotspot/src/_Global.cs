 global using Sytazo.Hotspot;
