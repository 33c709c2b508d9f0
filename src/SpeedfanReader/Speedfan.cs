/*
 * Exposes sensor readings through IComInterface as strings, for COM clients, because no class
 * interface is generated. Every Speedfan instance reads the static arrays in SpeedfanData, so all
 * instances share the snapshot taken by the latest RefreshData call, whether it came from a
 * constructor or from Refresh. Each getter checks the index against the current count and returns
 * "0" when the index is at or past it.
 */
using System;
using System.Runtime.InteropServices;

namespace SpeedfanReader
{
    public interface IComInterface
    {
        void Refresh();
        String GetTemperature(Int32 Index);
        Int32 GetTemperatureCount();
        String GetFanSpeed(Int32 Index);
        Int32 GetFanSpeedCount();
        String GetVoltage(Int32 Index);
        Int32 GetVoltagesCount();
    }

    /// <summary>
    /// With ClassInterfaceType.None, COM callers reach these methods only through the interfaces
    /// the class implements.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class Speedfan
               : IComInterface, IDisposable 
    {
        public Speedfan()
        {
            SpeedfanData.RefreshData();
        }

        public void Refresh()
        {
            // The arrays are static, so this refresh changes what every instance returns.
            SpeedfanData.RefreshData();
        }

        public Int32 GetTemperatureCount()
        {
            if (SpeedfanData.Temps != null)
                return SpeedfanData.Temps.Length;
            else
                return 0;
        }

        public String GetTemperature(Int32 Index)
        {
            // Raw values are hundredths, so 4550 becomes "45.5"; the text follows the current
            // culture's number format.
            if (GetTemperatureCount() > Index)
                return (SpeedfanData.Temps[Index] / 100.0f).ToString();
            else
                return "0";
        }

        public Int32 GetFanSpeedCount()
        {
            if (SpeedfanData.Fans != null)
                return SpeedfanData.Fans.Length;
            else
                return 0;
        }

        public String GetFanSpeed(Int32 Index)
        {
            // Fan values are returned as stored, without dividing by 100.
            if (GetFanSpeedCount() > Index)
                return SpeedfanData.Fans[Index].ToString();
            else
                return "0";
        }
        public Int32 GetVoltagesCount()
        {
            if (SpeedfanData.Volts != null)
                return SpeedfanData.Volts.Length;
            else
                return 0;
        }

        public String GetVoltage(Int32 Index)
        {
            if (GetVoltagesCount() > Index)
                return (SpeedfanData.Volts[Index] / 100.0f).ToString();
            else
                return "0";
        }

        public void Dispose()
        {
        }

    }
}
