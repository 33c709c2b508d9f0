using System;
using SpeedfanReader;

// Reads SpeedFan's readings once, as a COM caller does through IComInterface.
IComInterface speedfan = new Speedfan();
// Readings are taken once at construction; later SpeedFan updates need Refresh.
for (Int32 i = 0; i < speedfan.GetTemperatureCount(); i++)
    Console.WriteLine($"Temperature {i}: {speedfan.GetTemperature(i)} °C");
for (Int32 i = 0; i < speedfan.GetFanSpeedCount(); i++)
    Console.WriteLine($"Fan {i}: {speedfan.GetFanSpeed(i)} RPM");
for (Int32 i = 0; i < speedfan.GetVoltagesCount(); i++)
    Console.WriteLine($"Voltage {i}: {speedfan.GetVoltage(i)} V");
