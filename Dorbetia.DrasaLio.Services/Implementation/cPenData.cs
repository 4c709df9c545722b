using System;
using Dorbetia.DrasaLio.Models;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    /// <summary>
    /// Pen details that are serialized to JSON and saved per serial number.
    /// </summary>
    public class cPenData
    {
        private String ltModel;
        private String ltFirmwareVersion;
        private String ltSerialNumber;
        private Int32 liLastIndex;
       private DateTime ldtLastReadOutTimestamp;
        private eInsulinUsageType loInsulintype;


        public String LtModel { get => ltModel; set => ltModel = value; }
        public String LtFirmwareVersion { get => ltFirmwareVersion; set => ltFirmwareVersion = value; }
        public String LtSerialNumber { get => ltSerialNumber; set => ltSerialNumber = value; }
        public Int32 LiLastIndex { get => liLastIndex; set => liLastIndex = value; }
        public DateTime LdtLastReadOutTimestamp { get => ldtLastReadOutTimestamp; set => ldtLastReadOutTimestamp = value; }
        public eInsulinUsageType LoInsulintype { get => loInsulintype; set => loInsulintype = value; }

        /// <summary>
        /// constructor of class cPenData
        /// </summary>
        public cPenData()
        {
        }


        public cPenData(String ptModel, String ptFirmwareVersion, String ptSerialNumber, Int32 piLastIndex, DateTime pdtLastReadOutTimestamp, eInsulinUsageType poInsulintype = eInsulinUsageType.NotSet)
        {
            ltModel = ptModel;
            ltFirmwareVersion = ptFirmwareVersion;
            ltSerialNumber = ptSerialNumber;
            // ReadOutPen passes the total entry count on the pen here.
            liLastIndex = piLastIndex;
            ldtLastReadOutTimestamp = pdtLastReadOutTimestamp;
            loInsulintype = poInsulintype;
        }

    }
}
