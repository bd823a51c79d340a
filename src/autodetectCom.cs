using System;
using System.Configuration;
using System.IO.Ports;
using System.Linq;

namespace velvitra
{
    public static class autodetectCom
    {
        /// <summary>
        /// The ComPort app setting when set, else the last port the system lists, else null.
        /// </summary>
        public static String GetPortName()
        {
            String name = ConfigurationManager.AppSettings["ComPort"];
            if (!String.IsNullOrEmpty(name))
                return name;
            return SerialPort.GetPortNames().LastOrDefault();
        }
    }
}
