using Microsoft.VisualBasic.Devices;

namespace RalviFen
{
    public static class Native
    {
        public static int TotalRamMb()
        {
            return (int)(new ComputerInfo().TotalPhysicalMemory / (1024 * 1024));
        }
    }
}
