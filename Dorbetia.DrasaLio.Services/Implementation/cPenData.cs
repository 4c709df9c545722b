/*
 * Holds the header of one pen readout: model, firmware, serial number, dataset count, readout time
 * and insulin type. ReadOutPen fills it and writes it to disk as JSON. Every value is a plain
 * field behind a public get/set property, so nothing is computed.
 */
using System;
using Dorbetia.DrasaLio.Models;

namespace Dorbetia.DrasaLio.Services.Implementation
{
    public class cPenData
    {
        private String mtModel;
        private String mtFirmwareVersion;
        private String mtSerialNumber;
        private Int32 miLastIndex;
       private DateTime mdtLastReadOutTimestamp;
        private eInsulinUsageType meInsulintype;


        public String LtModel { get => mtModel; set => mtModel = value; }
        public String LtFirmwareVersion { get => mtFirmwareVersion; set => mtFirmwareVersion = value; }
        public String LtSerialNumber { get => mtSerialNumber; set => mtSerialNumber = value; }
        /// <summary>
        /// Set from the pen header's dataset count during a readout.
        /// </summary>
        public Int32 LiLastIndex { get => miLastIndex; set => miLastIndex = value; }
        /// <summary>
        /// The newest dated record's time, or DateTime.MinValue when none was dated; ReadOutPen
        /// replaces it when no record was accepted.
        /// </summary>
        public DateTime LdtLastReadOutTimestamp { get => mdtLastReadOutTimestamp; set => mdtLastReadOutTimestamp = value; }
        public eInsulinUsageType LoInsulintype { get => meInsulintype; set => meInsulintype = value; }

        /// <summary>
        /// constructor of class cPenData
        /// </summary>
        public cPenData()
        {
        }


        /// <summary>
        /// The insulin type defaults to NotSet; ReadOutPen sets it from the dialog afterwards.
        /// </summary>
        public cPenData(String ptModel, String ptFirmwareVersion, String ptSerialNumber, Int32 piLastIndex, DateTime pdtLastReadOutTimestamp, eInsulinUsageType peInsulintype = eInsulinUsageType.NotSet)
        {
            mtModel = ptModel;
            mtFirmwareVersion = ptFirmwareVersion;
            mtSerialNumber = ptSerialNumber;
            miLastIndex = piLastIndex;
            mdtLastReadOutTimestamp = pdtLastReadOutTimestamp;
            meInsulintype = peInsulintype;
        }

    }
}
